using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Tools;
/// <summary>
/// Interaction logic for AScanViewerView.xaml
/// </summary>
public partial class AScanViewerView : UserControl
{
    public AScanViewerView()
    {
        InitializeComponent();
    }
}
