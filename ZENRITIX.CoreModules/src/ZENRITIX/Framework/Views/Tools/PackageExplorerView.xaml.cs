using System.Windows.Controls;

namespace ZENRITIX.Framework.Views.Tools;
/// <summary>
/// Interaction logic for PackageExplorerView.xaml
/// </summary>
public partial class PackageExplorerView : UserControl
{
    public PackageExplorerView()
    {
        InitializeComponent();
    }
}
