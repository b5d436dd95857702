/*
 * Swaps a text area's text between its value before editing and the value it holds when the action
 * is built, redrawing each time. The action is created after the edit, so the constructor reads
 * the new text from the shape.
 */
using ZENRITIX.CoreModules.Graphics.Shapes;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;
using System.Windows;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    public class EditTextAction : LayoutAction
    {
        private TextAreaShape textAreaShape;

        private string initialText;
        private string newText;

        public EditTextAction(LayoutManager layoutManager, TextAreaShape textAreaShape,
            string initialText) : base(layoutManager)
        {
            this.Name = TranslationManager.Instance.Translate("Edit_text"); ;

            this.textAreaShape = textAreaShape;
            this.initialText = initialText;
            this.newText = textAreaShape.Text;
        }

        protected override void ExecuteCore()
        {
            textAreaShape.Text = newText;
            LayoutManager.ForceDraw();
        }

        protected override void UnExecuteCore()
        {
            textAreaShape.Text = initialText;
            LayoutManager.ForceDraw();
        }
    }
}
