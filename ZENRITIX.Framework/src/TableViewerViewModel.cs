/*
 * Backs a tool window that shows a DataTable and reports row choices and its own closing through
 * plain .NET events. On construction, it sets its title and subscribes to the global tool-closed
 * event. When that event names this instance, the view model raises OnViewClosed. Selecting a grid
 * item raises OnRowSelected with the underlying DataRow.
 */
using System;
using System.Data;
using ZENRITIX.Core.ViewModels;
using System.Windows;
using System.Windows.Threading;
using ZENRITIX.Core.Events;
using Milabex.WPF.Services;

namespace ZENRITIX.Framework
{
    public class TableRowSelectedEventArgs : EventArgs
    {
        public DataRow DataRow { get; private set; }

        public TableRowSelectedEventArgs(DataRow dataRow)
        {
            DataRow= dataRow;
        }
    }

    public class TableViewerViewModel : ToolItemViewModel
    {
        private DataTable dataTable;
        private Object selectedItem;

        public TableViewerViewModel()
        {
            Title = "Table Viewer";
            SubscribeEvents();
        }

        private void SubscribeEvents()
        {
            // The aggregator is fetched from the service manager, so it must be registered before
            // this view model is constructed.
            ServiceManager.GetService<IEventAggregator>().GetEvent<ToolItemClosedEvent>().Subscribe(ToolItemClosed);
        }

        private void ToolItemClosed(ToolItemEventArgs args)
        {
            // Every tool's close reaches this handler, so only the close of this instance is
            // forwarded.
            if (args.ViewModel.Equals(this))
            {
                if (OnViewClosed != null)
                {
                    OnViewClosed(this, EventArgs.Empty);
                }
            }
        }

        public DataTable DataTable
        {
            get { return dataTable; }
            set { Set(() => DataTable, ref dataTable, value); }
        }

        public Object SelectedItem
        {
            get { return selectedItem; }
            set 
            {
                // OnRowSelected fires only when Set returns true and the item is a DataRowView.
                // Other item types, including null, raise nothing.
                if (Set(() => SelectedItem, ref selectedItem, value))
                {
                    var dataRowView = SelectedItem as DataRowView;
                    if (dataRowView != null)
                    {
                        if (OnRowSelected != null)
                        {
                            OnRowSelected(this, new TableRowSelectedEventArgs(dataRowView.Row));
                        }
                    }
                }
            }
        }

        public event EventHandler<TableRowSelectedEventArgs> OnRowSelected;
        public event EventHandler<EventArgs> OnViewClosed; 
    }
}
