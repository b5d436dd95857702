/*
 * Runs undoable actions through an ActionManager and supplies two actions built from delegates.
 * Execute checks CanExecute first and shows a warning instead of running. Otherwise it either
 * hands the action to the manager or, with no manager or with record false, calls Execute
 * directly. Any exception goes to the window manager service. Append puts an action into the
 * history through DeferExecute instead of the normal run. AddItem wraps a collection's Add and
 * Remove in an AddItemAction and sends it through Execute.
 */
using ZENRITIX.Core.Services;
using Milabex.Core;
using Milabex.WPF.Services;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Milabex.WPF.Core.UndoRedo
{
    public static class Extensions
    {
        /// <summary>
        /// Executes the given action and causes it to be recorded in the Undo or Redo stack
        /// </summary>
        /// <param name="actionManager"></param>
        /// <param name="action"></param>
        public static void Execute(this ActionManager actionManager, IAction action, bool record = true)
        {
            try
            {
                // CanExecute sits inside the try, so exceptions it throws are also shown to the
                // user.
                if (!action.CanExecute())
                {
                    ServiceManager.GetService<IWindowManagerService>().ShowWarning(String.Format("Unable to perform action : {0}",action.ToString()));
                    return;
                }
                if (actionManager != null)
                {
                    if (record)
                    {
                        // Only this branch gives the action to the manager; the other branches run
                        // it without touching the history.
                        actionManager.RecordAction(action);
                    }
                    else
                    {
                        action.Execute();
                    }
                }
                else
                {
                    action.Execute();
                }
            }
            catch (Exception ex)
            {
                // The exception is shown, not rethrown, so callers cannot tell a failed action
                // from one that succeeded.
                ServiceManager.GetService<IWindowManagerService>().ShowException(ex, true);
            }
        }

        /// <summary>
        /// Executes the action without performing any logic and adds the action
        /// to the history without executing it
        /// </summary>
        /// <param name="actionManager"></param>
        /// <param name="action"></param>
        public static void Append(this ActionManager actionManager, IAction action)
        {
            // Unlike Execute, this has no try and no null check, so exceptions reach the caller
            // and actionManager must be non-null.
            if (!action.CanExecute())
            {
                ServiceManager.GetService<IWindowManagerService>().ShowWarning(String.Format("Unable to perform action : {0}", action.ToString()));
                return;
            }
            (action as BaseAction).DeferExecute();
            actionManager.History.AppendAction(action);
            actionManager.History.MoveForward(true);
        }

        /// <summary>
        /// Adds an item to an already exisiting list
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="actionManager"></param>
        /// <param name="item"></param>
        public static void AddItem<T>(this ActionManager actionManager, ICollection<T> list, T item)
        {
            // The lambdas capture the collection itself. For a List with duplicates, undo removes
            // the first equal element, not necessarily the one added.
            var action = new AddItemAction<T>(l => list.Add(l), l => list.Remove(l), item);
            actionManager.Execute(action);
        }
    }

    /// <summary>
    /// Execute adds Item through Adder and undo removes it through Remover; both delegates can be
    /// swapped after construction.
    /// </summary>
    public class AddItemAction<T> : BaseAction
    {
        public AddItemAction(Action<T> adder, Action<T> remover, T item)
        {
            this.Adder = adder;
            this.Remover = remover;
            Item = item;
        }

        public Action<T> Adder { get; set; }
        public Action<T> Remover { get; set; }
        public T Item { get; set; }

        protected override void ExecuteCore()
        {
            Adder(Item);
        }

        protected override void UnExecuteCore()
        {
            Remover(Item);
        }
    }

    /// <summary>
    /// Either delegate may be null, and that direction then does nothing, which allows actions that
    /// cannot be undone.
    /// </summary>
    public class CallMethodAction : BaseAction
    {
        public CallMethodAction(Action execute, Action unexecute)
        {
            this.ExecuteDelegate = execute;
            this.UnexecuteDelegate = unexecute;
        }

        public Action ExecuteDelegate { get; set; }
        public Action UnexecuteDelegate { get; set; }

        protected override void ExecuteCore()
        {
            if (ExecuteDelegate != null)
            {
                ExecuteDelegate();
            }
        }

        protected override void UnExecuteCore()
        {
            if (UnexecuteDelegate != null)
            {
                UnexecuteDelegate();
            }
        }
    }
}
