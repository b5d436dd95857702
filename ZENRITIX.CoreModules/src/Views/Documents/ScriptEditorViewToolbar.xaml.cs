using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Documents
{
    /// <summary>
    /// Interaction logic for ScriptEditorViewToolbar.xaml
    /// </summary>
    public partial class ScriptEditorViewToolbar : UserControl
    {
        public ScriptEditorViewToolbar()
        {
            InitializeComponent();
        }
    }
}
