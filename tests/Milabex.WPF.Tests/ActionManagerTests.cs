using System.Collections.Generic;
using Milabex.WPF.Core.UndoRedo;
using Xunit;

namespace Milabex.WPF.Tests
{
    public class ActionManagerTests
    {
        private class AddAction : BaseAction
        {
            private readonly List<string> list;
            private readonly string item;

            public AddAction(List<string> list, string item)
            {
                this.list = list;
                this.item = item;
                Name = "Add " + item;
            }

            protected override void ExecuteCore() { list.Add(item); }
            protected override void UnExecuteCore() { list.Remove(item); }
        }

        /// <summary>Takes in a following nudge, as the layout's NudgeSelectionAction does.</summary>
        private class NudgeAction : BaseAction
        {
            private readonly int[] position;
            private int delta;

            public NudgeAction(int[] position, int delta)
            {
                this.position = position;
                this.delta = delta;
            }

            protected override void ExecuteCore() { position[0] += delta; }
            protected override void UnExecuteCore() { position[0] -= delta; }

            public override bool TryToMerge(IAction followingAction)
            {
                var next = followingAction as NudgeAction;
                if (next == null)
                    return false;
                next.ExecuteCore();
                delta += next.delta;
                return true;
            }
        }

        [Fact]
        public void ASequenceOfActionsIsUndoneAndRedoneInOrder()
        {
            var list = new List<string>();
            var manager = new ActionManager();
            Assert.False(manager.CanUndo);

            foreach (var item in new[] { "a", "b", "c" })
                manager.RecordAction(new AddAction(list, item));
            Assert.Equal(new[] { "a", "b", "c" }, list);
            Assert.Equal("Add c", ((BaseAction)manager.UndoAction).Name);

            manager.Undo();
            manager.Undo();
            Assert.Equal(new[] { "a" }, list);
            Assert.True(manager.CanRedo);
            Assert.Equal("Add b", ((BaseAction)manager.RedoAction).Name);

            manager.Redo();
            Assert.Equal(new[] { "a", "b" }, list);

            // A new action drops what was undone.
            manager.RecordAction(new AddAction(list, "d"));
            Assert.False(manager.CanRedo);
            manager.Undo();
            manager.Undo();
            manager.Undo();
            Assert.Empty(list);
            Assert.False(manager.CanUndo);
            manager.Undo();
            Assert.Empty(list);
        }

        [Fact]
        public void AMergedActionIsUndoneWithTheOneThatTookItIn()
        {
            var position = new int[1];
            var manager = new ActionManager();
            manager.RecordAction(new NudgeAction(position, 1));
            manager.RecordAction(new NudgeAction(position, 1));
            manager.RecordAction(new NudgeAction(position, 1));
            Assert.Equal(3, position[0]);

            manager.Undo();
            Assert.Equal(0, position[0]);
            Assert.False(manager.CanUndo);
            manager.Redo();
            Assert.Equal(3, position[0]);
        }
    }
}
