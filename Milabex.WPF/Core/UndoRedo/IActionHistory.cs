/*
 * Describes an enumerable history of IAction entries that can be appended, cleared and stepped
 * back or forward, optionally without executing, with a CollectionChanged event.
 */
using System;
using System.Collections.Generic;

namespace Milabex.WPF.Core.UndoRedo
{
	internal interface IActionHistory : IEnumerable<IAction>
	{
		bool AppendAction(IAction newAction);
		void Clear();
		void MoveBack(bool skipExecute);
		void MoveForward(bool skipExecute);

		bool CanMoveBack { get; }
		bool CanMoveForward { get; }
		int Length { get; }
		SimpleHistoryNode CurrentState { get; }

		IEnumerable<IAction> EnumUndoableActions();
		event EventHandler CollectionChanged;
	}
}
