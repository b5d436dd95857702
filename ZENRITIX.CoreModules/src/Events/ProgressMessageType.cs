namespace ZENRITIX.CoreModules.Events
{
    /// <summary>
    /// The type of progress event that about to occur
    /// </summary>
    public enum ProgressMessageType
    {
        /// <summary>
        /// Default type.
        /// </summary>
        Information = 0,

        /// <summary>
        /// Warning message.
        /// </summary>
        Warning = 1,

        /// <summary>
        /// Error Message.
        /// </summary>
        Error = 2
    }
}
