/*
 * Moves one control point between its original and its current position as an undoable step. It is
 * built after the point has already moved, so the constructor reads the present position as the
 * new one. Both directions refresh the owner's content window when the owner has content, then
 * redraw.
 */
using Milabex.WPF.Localization;
using System.Windows;
using ZENRITIX.Data.Model;
using ZENRITIX.CoreModules.Graphics.Shapes;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    public class EditControlPointAction : LayoutAction
    {
        private Point originalPosition;
        private Point newPosition;

        public EditControlPointAction(LayoutManager layoutManager, ControlPoint controlPoint,
            Point originalPosition) : base(layoutManager)
        {
            Name = TranslationManager.Instance.Translate("Edit_shape");
            this.controlPoint = controlPoint;
            this.newPosition = this.controlPoint.Position;

            this.originalPosition = originalPosition;
        }

        ControlPoint controlPoint;

        protected override void ExecuteCore()
        {
            // On the first execute the point already sits at newPosition; the assignment matters
            // on redo after an undo.
            this.controlPoint.Position = newPosition;
            if (controlPoint.Owner is IHasContent)
                (controlPoint.Owner as IHasContent).RefreshContentWindow();
            LayoutManager.ForceDraw();
        }

        protected override void UnExecuteCore()
        {
            this.controlPoint.Position = originalPosition;
            if (controlPoint.Owner is IHasContent)
                (controlPoint.Owner as IHasContent).RefreshContentWindow();

            LayoutManager.ForceDraw();
        }
    }
}
