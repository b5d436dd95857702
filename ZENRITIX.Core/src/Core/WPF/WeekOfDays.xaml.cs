/*
 * Loads the markup, which holds only an empty grid named WeekRowGrid; no day cells are created
 * here.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.Core.WPF
{
    /// <summary>
    /// Interaction logic for WeekOfDays.xaml
    /// </summary>
    public partial class WeekOfDays : UserControl
    {
        public WeekOfDays()
        {
            InitializeComponent();
        }
    }
}
