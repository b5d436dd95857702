using System;
using System.Windows;
using System.Windows.Controls;
using ZENRITIX.Core.Utility;

namespace ZENRITIX.Framework.Tools.TableViewer
{
    /// <summary>
    /// Interaction logic for TableViewerView.xaml
    /// </summary>
    public partial class TableViewerView : UserControl
    {
        public TableViewerView()
        {
            InitializeComponent();
            dataGrid.AutoGeneratingColumn += DataGrid_AutoGeneratingColumn;
        }

        private void DataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // A leading "%" in a column name marks it as hidden, so a table can carry data that
            // the grid does not show.
            if (e.Column.Header.ToString().StartsWith("%"))
            {
                e.Column.Visibility = Visibility.Hidden;
            }
        }
    }
}
