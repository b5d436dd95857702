using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Tools;
/// <summary>
/// Interaction logic for HelpTutorialView.xaml
/// </summary>
public partial class HelpTutorialView : UserControl
{
    public HelpTutorialView()
    {
        InitializeComponent();
    }
}
