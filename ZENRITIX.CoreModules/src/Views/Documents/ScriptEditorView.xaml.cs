/*
 * Keeps the syntax editor and its ScriptEditorViewModel sharing one editor document as the
 * DataContext changes. The previously attached view model is detached first by clearing its
 * document. The new view model's stored document is then shown, or, if it has none, the editor's
 * current document is handed to it.
 */
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.CSharp;
using ActiproSoftware.Text.Lexing;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ZENRITIX.CoreModules.ViewModels.Documents.ScriptEditor;

namespace ZENRITIX.CoreModules.Views.Documents
{
    /// <summary>
    /// Interaction logic for ScriptEditorView.xaml
    /// </summary>
    public partial class ScriptEditorView : UserControl
    {
        /// <summary>
        /// The view model that was last attached, kept so its document can be cleared when the
        /// DataContext switches away.
        /// </summary>
        private ScriptEditorViewModel scriptEditorViewModel = null;

        public ScriptEditorView()
        {
            InitializeComponent();
            DataContextChanged += ScriptEditorView_DataContextChanged;
        }

        private void ScriptEditorView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (scriptEditorViewModel != null)
            {
                scriptEditorViewModel.EditorDocument = null;
            }

            scriptEditorViewModel = DataContext as ScriptEditorViewModel;

            if (scriptEditorViewModel != null)
            {
                // A document the view model already holds is reused, so it is shown instead of
                // being replaced by the editor's own document.
                if (scriptEditorViewModel.EditorDocument != null)
                    editor.Document = scriptEditorViewModel.EditorDocument;
                else
                    scriptEditorViewModel.EditorDocument = editor.Document;
            }
        }
    }
}
