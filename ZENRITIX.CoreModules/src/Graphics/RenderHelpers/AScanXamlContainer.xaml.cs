/*
 * Code-behind for a WPF user control whose constructor only builds the visual tree declared in its
 * XAML markup.
 */
using Milabex.Controls.Devices.XCeed.UI;
using Milabex.DSP.UT;
using Milabex.IO.AScan;
using Milabex.PDMS;
using Milabex.WPF.Controls;
using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Graphics.RenderHelpers
{
    /// <summary>
    /// Interaction logic for AScanXamlContainer.xaml
    /// </summary>
    public partial class AScanXamlContainer : UserControl
    {
        public AScanXamlContainer()
        {
            // This loads the XAML-declared content; without it the control would show nothing.
            InitializeComponent();
            
        }
    }
}
