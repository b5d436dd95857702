using System;

namespace Milabex.WPF.Core.UndoRedo
{
    /// <summary>
    /// Records executed actions so that they can be undone and redone.
    /// Actions recorded while another one runs are executed without being recorded.
    /// </summary>
    public class ActionManager
    {
        private readonly SimpleHistory history = new SimpleHistory();
        private IAction currentAction;

        internal IActionHistory History
        {
            get { return history; }
        }

        public bool CanUndo
        {
            get { return history.CanMoveBack; }
        }

        public bool CanRedo
        {
            get { return history.CanMoveForward; }
        }

        /// <summary>
        /// The action that Undo() would undo, or null.
        /// </summary>
        public IAction UndoAction
        {
            get { return history.CurrentState.PreviousAction; }
        }

        /// <summary>
        /// The action that Redo() would redo, or null.
        /// </summary>
        public IAction RedoAction
        {
            get { return history.CurrentState.NextAction; }
        }

        /// <summary>
        /// Executes the action and adds it to the history (or merges it into the previous action).
        /// </summary>
        public void RecordAction(IAction action)
        {
            if (currentAction != null)
            {
                action.Execute();
                return;
            }

            currentAction = action;
            try
            {
                if (history.AppendAction(action))
                    history.MoveForward(false);
            }
            finally
            {
                currentAction = null;
            }
        }

        public void Undo()
        {
            if (!CanUndo)
                return;
            Run(() => history.MoveBack(false), history.CurrentState.PreviousAction);
        }

        public void Redo()
        {
            if (!CanRedo)
                return;
            Run(() => history.MoveForward(false), history.CurrentState.NextAction);
        }

        private void Run(Action move, IAction action)
        {
            currentAction = action;
            try
            {
                move();
            }
            finally
            {
                currentAction = null;
            }
        }
    }
}
