using System;
using System.Collections;
using System.Collections.Generic;

namespace Milabex.WPF.Core.UndoRedo
{
    /// <summary>
    /// A linear action history: appending an action drops the actions that were undone.
    /// </summary>
    internal class SimpleHistory : IActionHistory
    {
        private SimpleHistoryNode head = new SimpleHistoryNode();

        public SimpleHistory()
        {
            CurrentState = head;
        }

        public event EventHandler CollectionChanged;

        public SimpleHistoryNode CurrentState { get; private set; }

        public int Length { get; private set; }

        public bool CanMoveBack
        {
            get { return CurrentState.PreviousAction != null && CurrentState.PreviousAction.CanUnExecute(); }
        }

        public bool CanMoveForward
        {
            get { return CurrentState.NextAction != null && CurrentState.NextAction.CanExecute(); }
        }

        /// <summary>
        /// Appends the action after the current state, unless the action before the current state takes it in
        /// (<see cref="IAction.TryToMerge"/>). Returns false when the action was merged.
        /// </summary>
        public bool AppendAction(IAction newAction)
        {
            if (CurrentState.PreviousAction != null && newAction.AllowToMergeWithPrevious
                && CurrentState.PreviousAction.TryToMerge(newAction))
            {
                RaiseCollectionChanged();
                return false;
            }

            CurrentState.NextAction = newAction;
            CurrentState.NextNode = new SimpleHistoryNode(newAction, CurrentState);
            Length = CountSteps();
            return true;
        }

        public void Clear()
        {
            head = new SimpleHistoryNode();
            CurrentState = head;
            Length = 0;
            RaiseCollectionChanged();
        }

        public void MoveBack(bool skipExecute)
        {
            if (CurrentState.PreviousAction == null)
                throw new InvalidOperationException("There is no action to undo.");
            if (!skipExecute)
                CurrentState.PreviousAction.UnExecute();
            CurrentState = CurrentState.PreviousNode;
            RaiseCollectionChanged();
        }

        public void MoveForward(bool skipExecute)
        {
            if (CurrentState.NextAction == null)
                throw new InvalidOperationException("There is no action to redo.");
            if (!skipExecute)
                CurrentState.NextAction.Execute();
            CurrentState = CurrentState.NextNode;
            RaiseCollectionChanged();
        }

        /// <summary>
        /// The actions that can be undone, the latest first.
        /// </summary>
        public IEnumerable<IAction> EnumUndoableActions()
        {
            for (var node = CurrentState; node.PreviousAction != null; node = node.PreviousNode)
                yield return node.PreviousAction;
        }

        public IEnumerator<IAction> GetEnumerator()
        {
            for (var node = head; node.NextAction != null; node = node.NextNode)
                yield return node.NextAction;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private int CountSteps()
        {
            int count = 0;
            for (var node = head; node.NextNode != null; node = node.NextNode)
                count++;
            return count;
        }

        private void RaiseCollectionChanged()
        {
            var handler = CollectionChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
