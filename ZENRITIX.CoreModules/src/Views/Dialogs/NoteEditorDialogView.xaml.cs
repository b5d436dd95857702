/*
 * Code-behind for the note-editor dialog: builds the XAML content and, once the control is loaded
 * into the visual tree, moves keyboard focus to txtNotes for immediate editing.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for NoteEditorDialogView.xaml
    /// </summary>
    public partial class NoteEditorDialogView : UserControl
    {
        public NoteEditorDialogView()
        {
            InitializeComponent();
            this.Loaded += NoteEditorDialogView_Loaded;
        }

        void NoteEditorDialogView_Loaded(object sender, RoutedEventArgs e)
        {
            txtNotes.Focus();
        }
    }
}
