/*
 * Payload for document lifecycle events, carrying the view model of the document involved; each
 * event class below is a separate aggregator key with the same payload.
 */
using ZENRITIX.Core.ViewModels;
using System;

namespace ZENRITIX.Core.Events
{
    public class DocumentItemEventArgs : EventArgs
    {
        #region ViewModel

        /// <summary>
        /// Gets the view model.
        /// </summary>
        /// <value>The view model.</value>
        public DocumentItemViewModel ViewModel
        {
            get;
            private set;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentItemEventArgs"/> class.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        public DocumentItemEventArgs(DocumentItemViewModel viewModel)
        {
            this.ViewModel = viewModel;
        }

        #endregion
    }

    /// <summary>
    /// The opened, activated, deactivated, closed and closing events share DocumentItemEventArgs. A
    /// subscriber receives only the class it asked the aggregator for, because each class is a
    /// separate key.
    /// </summary>
    public class DocumentItemOpenedEvent : PubSubEvent<DocumentItemEventArgs>
    {
        
    }

    public class DocumentItemActivatedEvent : PubSubEvent<DocumentItemEventArgs>
    {

    }

    public class DocumentItemDeactivatedEvent : PubSubEvent<DocumentItemEventArgs>
    {

    }

    public class DocumentItemClosedEvent : PubSubEvent<DocumentItemEventArgs>
    {

    }

    public class DocumentItemClosingEvent : PubSubEvent<DocumentItemEventArgs>
    {

    }
}
