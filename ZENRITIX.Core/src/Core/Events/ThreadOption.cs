namespace ZENRITIX.Core.Events
{
    /// <summary>
    /// Defines in which context a delegate will be executed.
    /// </summary>
    /// <remarks>
    /// Mimics the SynchronizationContext modes of operation.
    /// </remarks>
    public enum ThreadOption
    {
        /// <summary>
        /// Leaves the delegate execution up to the <see cref="IEventAggregator"/> and the <see cref="EventBase"/> implementation.
        /// </summary>
        PublisherThread,

        /// <summary>
        /// Executes the delegate asynchrously using the <see cref="System.ComponentModel.ISynchronizeInvoke.BeginInvoke"/> method on the UI thread.
        /// </summary>
        UIThread,

        /// <summary>
        /// Executes the delegate asynchronously on a ThreadPool thread.
        /// </summary>
        BackgroundThread
    }
}
