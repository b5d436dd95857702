/*
 * Rotates a selection about a fixed center as an undoable step. The constructor works on a clone
 * of the selection and records its bounds before and after a zero-degree rotation. Both Execute
 * and UnExecute pass those two stored rectangles to RecalculateShapeContent. Execute rotates by
 * the given angle and UnExecute by its negative, and CanExecute repeats the constructor's two
 * guards.
 */
namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    using ZENRITIX.Data.EF;
    using Milabex.WPF.Core.UndoRedo;
    using Milabex.WPF.Localization;
    using System;
    using System.Linq;
    using ZENRITIX.Data.Model;
    using System.Windows;

    public class AddSelectionRotationAction : LayoutAction
    {
        private Selection selection;

        private double rotation;

        private Point rotationCenter;

        private Rect initialBounds;
        private Rect finalBounds;

        public AddSelectionRotationAction(LayoutManager layoutManager, Selection selection, double rotation, Point rotationCenter)
            : base(layoutManager)
        {
            this.Name = TranslationManager.Instance.Translate("Rotate_selection");

            // Every later step uses this clone, not the selection passed in.
            this.selection = selection.Clone();

            this.selection.CalculateBounds();

            this.initialBounds = this.selection.WorldBounds.Value;

            this.rotation = rotation;

            this.rotationCenter = rotationCenter;

            // When rotation is blocked or scans are locked, the constructor stops here and
            // finalBounds keeps its default value. CanExecute returns false for the same two
            // cases.
            if (this.selection.CanRotate == false)
            {
                return;
            }

            if (this.selection.Contains<ScanLayoutInfo>() && this.LayoutManager.Settings.LockScans)
            {
                return;
            }

            // Simulate a rotation by rotating it 0 degrees
            this.RotateSelection(this.selection, this.rotationCenter, 0);

            this.NotifySelectionModified(this.selection);

            // Captured once here; Execute and UnExecute reuse it rather than measuring the bounds
            // again.
            this.finalBounds = this.selection.WorldBounds.Value;

            this.LayoutManager.ForceDraw();

            RecalculateShapeContent(this.selection, initialBounds, finalBounds);
        }

        protected override void ExecuteCore()
        {
            this.RotateSelection(selection, rotationCenter, rotation);

            this.NotifySelectionModified(selection);

            this.LayoutManager.ForceDraw();

            RecalculateShapeContent(this.selection, initialBounds, finalBounds);
        }

        protected override void UnExecuteCore()
        {
            // Rotates by the negated angle about the same center, so a 30 degree rotation is
            // reversed by -30.
            this.RotateSelection(selection, rotationCenter, -rotation);

            this.NotifySelectionModified(selection);

            this.LayoutManager.ForceDraw();

            RecalculateShapeContent(this.selection, initialBounds, finalBounds);
        }

        public override bool CanExecute()
        {
            if (this.selection.CanRotate == false)
            {
                return false;
            }

            if (this.selection.Contains<ScanLayoutInfo>() && this.LayoutManager.Settings.LockScans)
            {
                return false;
            }

            return base.CanExecute();
        }
    }
}
