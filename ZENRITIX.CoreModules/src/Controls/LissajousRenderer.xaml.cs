/*
 * Code-behind for a user control; the constructor only calls InitializeComponent, which builds the
 * control from its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Controls
{
    /// <summary>
    /// Interaction logic for LissajousRenderer.xaml
    /// </summary>
    public partial class LissajousRenderer : UserControl
    {
        public LissajousRenderer()
        {
            InitializeComponent();
        }
    }
}
