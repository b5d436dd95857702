// Stand-in for Actipro's SyntaxEditor control (SyntaxEditor WPF library): a plain text box that edits its
// document; it has no highlighting, outlining or IntelliPrompt pop-ups.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using ActiproSoftware.Text;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/syntaxeditor", "ActiproSoftware.Windows.Controls.SyntaxEditor")]

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    /// <summary>The document of an editor.</summary>
    public class EditorDocument : TextDocument, IEditorDocument
    {
        public ISyntaxLanguage Language { get; set; }
    }

    public class SyntaxEditor : TextBox
    {
        public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register(
            "Document", typeof(IEditorDocument), typeof(SyntaxEditor),
            new FrameworkPropertyMetadata(null, (d, e) => ((SyntaxEditor)d).OnDocumentChanged((IEditorDocument)e.OldValue, (IEditorDocument)e.NewValue)));

        private bool syncing;

        public SyntaxEditor()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
            TextWrapping = TextWrapping.NoWrap;
            FontFamily = new FontFamily("Consolas, Courier New");
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            Document = new EditorDocument();
        }

        public IEditorDocument Document
        {
            get { return (IEditorDocument)GetValue(DocumentProperty); }
            set { SetValue(DocumentProperty, value); }
        }

        private void OnDocumentChanged(IEditorDocument oldDocument, IEditorDocument newDocument)
        {
            if (oldDocument is TextDocument oldText)
                oldText.TextChanged -= OnDocumentTextChanged;
            if (newDocument is TextDocument newText)
                newText.TextChanged += OnDocumentTextChanged;
            ShowDocumentText();
        }

        private void OnDocumentTextChanged(object sender, EventArgs e)
        {
            if (!syncing)
                ShowDocumentText();
        }

        private void ShowDocumentText()
        {
            syncing = true;
            try
            {
                Text = Document?.CurrentSnapshot.Text ?? string.Empty;
            }
            finally
            {
                syncing = false;
            }
        }

        /// <summary>Hands each edit made in the box to the document.</summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (syncing || Document == null)
                return;
            syncing = true;
            try
            {
                var textDocument = Document as TextDocument;
                if (textDocument != null && e.Changes.Count == 1)
                {
                    foreach (var change in e.Changes)
                        textDocument.ReplaceText(change.Offset, change.RemovedLength, Text.Substring(change.Offset, change.AddedLength));
                }
                else
                {
                    Document.SetText(Text);
                }
            }
            finally
            {
                syncing = false;
            }
        }
    }

    /// <summary>
    /// Registers the classification types of IntelliPrompt display items. The plain editor draws no
    /// highlighting, so there are none to register.
    /// </summary>
    public class DisplayItemClassificationTypeProvider
    {
        public void RegisterAll()
        {
        }
    }
}
