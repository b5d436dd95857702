using System.Collections.Generic;
using Milabex.WPF.Core.UndoRedo;
using Xunit;

namespace ZENRITIX.Core.Tests
{
    public class UndoRedoTests
    {
        [Fact]
        public void ActionsExecutedThroughExtensionsUndoAndRedo()
        {
            var actionManager = new ActionManager();
            var list = new List<string>();
            int calls = 0;

            actionManager.AddItem(list, "a");
            actionManager.Execute(new CallMethodAction(() => calls++, () => calls--));
            Assert.Equal(new[] { "a" }, list);
            Assert.Equal(1, calls);

            actionManager.Undo();
            Assert.Equal(0, calls);
            actionManager.Undo();
            Assert.Empty(list);
            Assert.False(actionManager.CanUndo);

            actionManager.Redo();
            Assert.Equal(new[] { "a" }, list);
            Assert.True(actionManager.CanRedo);
        }

        [Fact]
        public void UnrecordedActionRunsButCannotBeUndone()
        {
            var actionManager = new ActionManager();
            var list = new List<string>();

            actionManager.Execute(new AddItemAction<string>(list.Add, s => list.Remove(s), "b"), false);

            Assert.Equal(new[] { "b" }, list);
            Assert.False(actionManager.CanUndo);
        }
    }
}
