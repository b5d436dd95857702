/*
 * Defines three publish/subscribe events for progress reporting. Import progress and file progress
 * each carry a single double. The third carries a message text and a ProgressMessageType. The two
 * double-valued argument classes have the same shape but are separate types, so each event is
 * typed to its own class.
 */
using System;

namespace ZENRITIX.CoreModules.Events
{
    public class ProgressEventArgs : EventArgs
    {
        public double Progress { get; private set; }
        public ProgressEventArgs(double progress)
        {
            Progress = progress;
        }
    }

    public class ImportProgressEvent : ZENRITIX.Core.Events.PubSubEvent<ProgressEventArgs>
    {
    }

    public class FileProgressEventArgs : EventArgs
    {
        public double Progress { get; private set; }
        public FileProgressEventArgs(double progress)
        {
            Progress = progress;
        }
    }

    public class FileProgressEvent : ZENRITIX.Core.Events.PubSubEvent<FileProgressEventArgs>
    {
    }

    public class ProgressMessageEventArgs : EventArgs
    {
        public ProgressMessageType MessageType { get; private set; }
        public string Message { get; private set; }

        /// <summary>
        /// The constructor takes the message first and the type second, which is the reverse of the
        /// property order.
        /// </summary>
        public ProgressMessageEventArgs(string message, ProgressMessageType messageType)
        {
            Message = message;
            MessageType = messageType;
        }
    }

    public class ProgressMessageEvent : ZENRITIX.Core.Events.PubSubEvent<ProgressMessageEventArgs>
    {
    }
}
