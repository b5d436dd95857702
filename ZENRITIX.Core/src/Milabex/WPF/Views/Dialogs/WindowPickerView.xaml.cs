/*
 * Code-behind for a user control that only loads its XAML layout and holds no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace Milabex.WPF.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for WindowPickerView.xaml
    /// </summary>
    public partial class WindowPickerView : UserControl
    {
        public WindowPickerView()
        {
            InitializeComponent();
        }
    }
}
