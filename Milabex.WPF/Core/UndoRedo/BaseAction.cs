namespace Milabex.WPF.Core.UndoRedo
{
    /// <summary>
    /// Base of the undoable actions: an action runs once, then alternates between undone and redone.
    /// </summary>
    public abstract class BaseAction : IAction
    {
        protected BaseAction()
        {
            AllowToMergeWithPrevious = true;
        }

        /// <summary>
        /// The name shown for the action (e.g. "Undo: name").
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// How many times the action stands executed: 0 before it ran and after it was undone, 1 after.
        /// </summary>
        protected int ExecuteCount { get; private set; }

        public bool AllowToMergeWithPrevious { get; set; }

        public void Execute()
        {
            if (!CanExecute())
                return;
            ExecuteCore();
            ExecuteCount++;
        }

        public void UnExecute()
        {
            if (!CanUnExecute())
                return;
            UnExecuteCore();
            ExecuteCount--;
        }

        /// <summary>
        /// Marks the action as executed without running it (its effect was already made).
        /// </summary>
        public void DeferExecute()
        {
            ExecuteCount++;
        }

        protected abstract void ExecuteCore();

        protected abstract void UnExecuteCore();

        public virtual bool CanExecute()
        {
            return ExecuteCount == 0;
        }

        public virtual bool CanUnExecute()
        {
            return !CanExecute();
        }

        public virtual bool TryToMerge(IAction followingAction)
        {
            return false;
        }

        public override string ToString()
        {
            return Name ?? GetType().Name;
        }
    }
}
