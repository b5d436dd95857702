namespace Milabex.WPF.Core.UndoRedo
{
	/// <summary>
	/// Action represents application specific action that can be executed and unexecuted.
	/// In addition, Action is stored in Action History that is properly managed by
	/// action history manager.
	/// </summary>
	public interface IAction
    {
        /// <summary>
        /// Executes action.
        /// CAUTION: When action is added to action history, this method SHOULD NOT be called
        /// at all. Execution is managed by action history manager implementation and underlying
        /// action history implementations.
        /// </summary>
        void Execute();

        /// <summary>
        /// Un-executes action. Exactly this method is called when action history manager is played
        /// 'backward'.
        /// </summary>
        void UnExecute();

        /// <summary>
        /// Determines whether action can be executed. This method MUST be called before Execute (except
        /// the very first time the action is executed).
        /// Implementor of this method should check whether all the input data
        /// are appropriate and action can be safely executed.
        /// </summary>
        /// <returns><c>false</c> if action cannot be executed, otherwise <c>true</c>.</returns>
        bool CanExecute();
        

        /// <summary>
        /// Determines whether action can be un-executed. This method MUST be called before UnExecute.
        /// </summary>
        /// <returns><c>false</c> if action cannot be un-executed, otherwise <c>true</c>.</returns>
        bool CanUnExecute();

        /// <summary>
        /// Tries to merge action with another action that follows (!) this action. Implementation of this method
        /// should combine other action with current action and when new action is executed the same effect is expected
        /// as when both actions would be executed sequentially.
        /// Usage.
        /// <code>
        ///if (action1.TryToMerge(action2)) {
        ///    // action1 is now merged with action2
        ///    // think about action2 as it does not exist at all
        ///} else {
        ///    // action1 is not merged with any other action
        ///    // next action2 is default
        ///}
        /// </code>
		/// </summary>
        /// <param name="followingAction">The following action to be merged with current one</param>
        /// <returns></returns>
		bool TryToMerge(IAction followingAction);

		/// <summary>
		/// Returns or sets a boolean value indicating whether the current <see cref="IAction"/> instance supports merging with previous 
		/// <see cref="IAction"/> instances.
		/// </summary>
		bool AllowToMergeWithPrevious { get; set; }

	}
}
