/*
 * Switches a shape's font name and size between the values read when the action was built and the
 * values passed in, redrawing after each change. Both directions go through SetFont, so name and
 * size are applied together.
 */
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.Data.Model;
using Milabex.Core;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    public class EditFontPropertiesAction : LayoutAction
    {
        private IRequiresFont fontShape;

        private string initialFont;
        private int initialSize;

        private string newFont;
        private int newSize;

        public EditFontPropertiesAction(LayoutManager layoutManager,
            IRequiresFont fontShape,
            string newFont, int newSize) : base(layoutManager)
        {
            this.Name = TranslationManager.Instance.Translate("Edit_text");

            this.fontShape = fontShape;

            // The initial font is captured here, not at execute time, so the action must be built
            // before the shape's font is changed.
            this.initialFont = this.fontShape.FontName;
            this.initialSize = this.fontShape.FontSize;

            this.newFont = newFont;
            this.newSize = newSize;
        }

        protected override void ExecuteCore()
        {
            fontShape.SetFont(newFont, newSize);
            UpdateViewIfSelected();
            LayoutManager.ForceDraw();
        }

        protected override void UnExecuteCore()
        {
            fontShape.SetFont(initialFont, initialSize);
            UpdateViewIfSelected();
            LayoutManager.ForceDraw();
        }

        private void UpdateViewIfSelected()
        {
            if (LayoutManager.Selection.Count == 1)
            {
                var selected = LayoutManager.Selection[0];
                var shape = (IShape)fontShape;
            }
        }
    }
}
