/*
 * A single calendar day cell, with a header border holding the day number and a stack below it for
 * entries. MonthView fills these named parts directly.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.Core.WPF
{
    /// <summary>
    /// Interaction logic for DayBox.xaml
    /// </summary>
    public partial class DayBox : UserControl
    {
        public DayBox()
        {
            InitializeComponent();
        }
    }
}
