using System;
using System.Collections.Generic;
using System.Windows;

namespace Milabex.Collections
{
    /// <summary>
    /// A spatial index of items by their bounds. A node splits into four once it holds more than
    /// the allowed number of items and its quarters are not smaller than the minimum leaf size.
    /// Items that move (<see cref="IQuadObject.BoundsChanged"/>) are placed again.
    /// </summary>
    public class QuadTree<T> where T : class, IQuadObject
    {
        private readonly Size minLeafSize;
        private readonly int maxObjectsPerLeaf;
        private readonly Dictionary<T, Node> owners = new Dictionary<T, Node>();
        private Node root;

        public QuadTree(Size minLeafSize, int maxObjectsPerLeaf)
        {
            this.minLeafSize = minLeafSize;
            this.maxObjectsPerLeaf = Math.Max(1, maxObjectsPerLeaf);
        }

        public int Count
        {
            get { return owners.Count; }
        }

        public void Insert(T item)
        {
            if (item == null || owners.ContainsKey(item))
                return;
            Place(item);
            item.BoundsChanged += OnItemBoundsChanged;
        }

        public void Remove(T item)
        {
            if (item == null || !owners.ContainsKey(item))
                return;
            item.BoundsChanged -= OnItemBoundsChanged;
            Unplace(item);
        }

        /// <summary>The items whose bounds meet <paramref name="bounds"/>, at most <paramref name="maxResults"/>.</summary>
        public List<T> Query(Rect bounds, int maxResults = int.MaxValue)
        {
            var result = new List<T>();
            if (root != null && !bounds.IsEmpty)
                root.Query(bounds, result, maxResults);
            return result;
        }

        private void OnItemBoundsChanged(object sender, EventArgs e)
        {
            T item = sender as T;
            if (item != null && owners.ContainsKey(item))
            {
                Unplace(item);
                Place(item);
            }
        }

        private void Place(T item)
        {
            Rect bounds = item.Bounds;
            if (root == null)
            {
                root = new Node(this, Enlarge(bounds.IsEmpty ? new Rect(0, 0, 0, 0) : bounds));
            }
            else if (!bounds.IsEmpty && !root.Bounds.Contains(bounds))
            {
                Rect union = root.Bounds;
                union.Union(bounds);
                var items = new List<T>(owners.Keys);
                owners.Clear();
                root = new Node(this, Enlarge(union));
                foreach (T existing in items)
                    root.Insert(existing);
            }
            root.Insert(item);
        }

        private void Unplace(T item)
        {
            owners[item].Items.Remove(item);
            owners.Remove(item);
        }

        private Rect Enlarge(Rect bounds)
        {
            double width = Math.Max(bounds.Width * 2, minLeafSize.Width);
            double height = Math.Max(bounds.Height * 2, minLeafSize.Height);
            Point center = new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
            return new Rect(center.X - width / 2, center.Y - height / 2, width, height);
        }

        private class Node
        {
            private readonly QuadTree<T> tree;
            private Node[] children;

            public Node(QuadTree<T> tree, Rect bounds)
            {
                this.tree = tree;
                Bounds = bounds;
                Items = new List<T>();
            }

            public Rect Bounds { get; private set; }

            public List<T> Items { get; private set; }

            public void Insert(T item)
            {
                Node child = children == null ? null : FindChild(item.Bounds);
                if (child != null)
                {
                    child.Insert(item);
                    return;
                }
                Items.Add(item);
                tree.owners[item] = this;
                if (children == null && Items.Count > tree.maxObjectsPerLeaf && CanSplit())
                    Split();
            }

            public void Query(Rect bounds, List<T> result, int maxResults)
            {
                if (!Bounds.IntersectsWith(bounds))
                    return;
                foreach (T item in Items)
                {
                    if (result.Count >= maxResults)
                        return;
                    if (item.Bounds.IntersectsWith(bounds))
                        result.Add(item);
                }
                if (children != null)
                {
                    foreach (Node child in children)
                        child.Query(bounds, result, maxResults);
                }
            }

            private bool CanSplit()
            {
                return Bounds.Width / 2 >= tree.minLeafSize.Width && Bounds.Height / 2 >= tree.minLeafSize.Height;
            }

            private void Split()
            {
                double w = Bounds.Width / 2, h = Bounds.Height / 2;
                children = new[]
                {
                    new Node(tree, new Rect(Bounds.X, Bounds.Y, w, h)),
                    new Node(tree, new Rect(Bounds.X + w, Bounds.Y, w, h)),
                    new Node(tree, new Rect(Bounds.X, Bounds.Y + h, w, h)),
                    new Node(tree, new Rect(Bounds.X + w, Bounds.Y + h, w, h))
                };
                var items = Items;
                Items = new List<T>();
                foreach (T item in items)
                    Insert(item);
            }

            private Node FindChild(Rect bounds)
            {
                if (bounds.IsEmpty)
                    return null;
                foreach (Node child in children)
                {
                    if (child.Bounds.Contains(bounds))
                        return child;
                }
                return null;
            }
        }
    }
}
