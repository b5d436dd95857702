/*
 * Base view for documents that tracks whether it is active, requires a title, and lets code raise
 * Closed and PropertyChanged. Close only raises Closed and does not remove the control itself.
 * Subclasses that override Activate, Deactivate or Close need to call the base method to keep
 * Active and the event in step.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace ZENRITIX.Core.WPF
{
    public abstract class DocumentControl : UserControl, INotifyPropertyChanged
    {
        public event EventHandler Closed;
        public event PropertyChangedEventHandler PropertyChanged;

        private bool active;

        public abstract string DocumentTitle { get; }

        public virtual void Activate()
        {
            active = true;
        }

        public virtual void Deactivate()
        {
            active = false;
        }

        public bool Active
        {
            get
            {
                return active;
            }
        }

        public virtual void Close()
        {
            // The null check skips raising the event when no handler is attached.
            if ( Closed != null )
            {
                Closed( this, EventArgs.Empty );
            }
        }

        /// <summary>
        /// Public, so that code outside the subclass can announce a change by property name.
        /// </summary>
        public void RaisePropertyChanged( string name )
        {
            if ( PropertyChanged != null )
                PropertyChanged( this, new PropertyChangedEventArgs( name ) );
        }
    }
}
