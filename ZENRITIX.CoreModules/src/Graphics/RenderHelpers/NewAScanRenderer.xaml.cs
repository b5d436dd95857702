/*
 * A WPF user control whose code-behind only loads its markup-defined content and adds no behaviour
 * of its own.
 */
using System.Windows;
using System.Windows.Controls;
using SharpDX;
using ZENRITIX.Data.EF;
using ZENRITIX.Data;
using ZENRITIX.Data.Helpers;
using ZENRITIX.Data.IO;
using SharpDX.Direct2D1;
using SharpDX.Toolkit.Graphics;
using SharpDX.DXGI;

namespace ZENRITIX.CoreModules.Graphics.RenderHelpers
{
    /// <summary>
    /// Hosts an A-scan renderer.
    /// </summary>
    public partial class NewAScanXamlContainer : UserControl
    {
        public NewAScanXamlContainer()
        {
            // Generated from the paired XAML; it must run before any named child element declared
            // there is touched.
            InitializeComponent();
        }
    }
}
