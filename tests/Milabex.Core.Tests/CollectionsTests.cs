using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using Milabex.Collections;
using Xunit;

namespace Milabex.Core.Tests
{
    public class CollectionsTests
    {
        private class Item : IQuadObject
        {
            private Rect bounds;

            public Item(string name, Rect bounds)
            {
                Name = name;
                this.bounds = bounds;
            }

            public string Name { get; private set; }

            public Rect Bounds
            {
                get { return bounds; }
            }

            public event EventHandler BoundsChanged;

            public void MoveTo(double x, double y)
            {
                bounds = new Rect(x, y, bounds.Width, bounds.Height);
                BoundsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private static string[] Names(IEnumerable<Item> items)
        {
            return items.Select(i => i.Name).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void QuadTree_finds_items_in_a_rectangle_and_forgets_removed_ones()
        {
            var tree = new QuadTree<Item>(new Size(10, 10), 2);
            var items = new List<Item>();
            for (int i = 0; i < 10; i++)
            {
                for (int j = 0; j < 10; j++)
                {
                    var item = new Item(i + "," + j, new Rect(i * 100, j * 100, 50, 50));
                    items.Add(item);
                    tree.Insert(item);
                }
            }
            // one far outside the first items: the tree grows
            var far = new Item("far", new Rect(-5000, -5000, 10, 10));
            tree.Insert(far);

            Assert.Equal(new[] { "1,1", "1,2", "2,1", "2,2" }, Names(tree.Query(new Rect(120, 120, 100, 100))));
            Assert.Equal(new[] { "far" }, Names(tree.Query(new Rect(-5100, -5100, 200, 200))));
            Assert.Equal(101, tree.Query(new Rect(-10000, -10000, 20000, 20000)).Count);
            Assert.Equal(3, tree.Query(new Rect(-10000, -10000, 20000, 20000), 3).Count);

            tree.Remove(items[11]); // "1,1"
            Assert.Equal(new[] { "1,2", "2,1", "2,2" }, Names(tree.Query(new Rect(120, 120, 100, 100))));
        }

        [Fact]
        public void QuadTree_follows_an_item_that_moves()
        {
            var tree = new QuadTree<Item>(new Size(10, 10), 1);
            var moving = new Item("moving", new Rect(0, 0, 10, 10));
            tree.Insert(moving);
            tree.Insert(new Item("a", new Rect(500, 500, 10, 10)));
            tree.Insert(new Item("b", new Rect(900, 900, 10, 10)));

            moving.MoveTo(700, 700);
            Assert.Empty(tree.Query(new Rect(0, 0, 20, 20)));
            Assert.Equal(new[] { "moving" }, Names(tree.Query(new Rect(690, 690, 30, 30))));

            tree.Remove(moving);
            moving.MoveTo(0, 0);
            Assert.Empty(tree.Query(new Rect(-5, -5, 20, 20)));
        }

        [Fact]
        public void AddRange_raises_one_reset()
        {
            var collection = new RangeObservableCollection<int> { 1 };
            var actions = new List<NotifyCollectionChangedAction>();
            collection.CollectionChanged += (s, e) => actions.Add(e.Action);

            collection.AddRange(new[] { 2, 3, 4 });

            Assert.Equal(NotifyCollectionChangedAction.Reset, Assert.Single(actions));
            Assert.Equal(new[] { 1, 2, 3, 4 }, collection);
        }
    }
}
