/*
 * Scales a copy of the selection about an anchor point as an undoable step. The constructor clones
 * the selection and records its world bounds before and after a unit-scale pass. Those two
 * rectangles are passed to RecalculateShapeContent after every execute and undo. Undo applies the
 * reciprocal factors about the same anchor, and scanned images cannot be scaled while scans are
 * locked.
 */
using ZENRITIX.CoreModules.Graphics.Shapes.Items;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;
using System;
using System.Linq;
using System.Windows;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    public class ApplySelectionScaleAction : LayoutAction
    {
        private Selection selection;
        private double scaleX;
        private double scaleY;
        private Point anchorPoint;

        private Rect initialBounds;
        private Rect finalBounds;

        public ApplySelectionScaleAction(LayoutManager layoutManager, Selection selection, double scaleX, double scaleY, Point anchorPoint) : base(layoutManager)
        {
            Name = TranslationManager.Instance.Translate("Scale_selection");

            // Working on a clone keeps the action tied to the items selected now, even if the live
            // selection changes before undo or redo.
            this.selection = selection.Clone();
            this.selection.CalculateBounds();

            this.initialBounds = this.selection.WorldBounds.Value;
            this.scaleX = scaleX;
            this.scaleY = scaleY;
            this.anchorPoint = anchorPoint;

            this.ScaleSelection(this.selection, this.anchorPoint, 1, 1);

            this.finalBounds = this.selection.WorldBounds.Value;

            RecalculateShapeContent(this.selection, this.initialBounds, this.finalBounds);
        }

        protected override void ExecuteCore()
        {
            ScaleSelection(selection, anchorPoint, scaleX, scaleY);

            NotifySelectionModified(selection);
            LayoutManager.ForceDraw();

            RecalculateShapeContent(selection, initialBounds, finalBounds);
        }

        protected override void UnExecuteCore()
        {
            // Reciprocals reverse the forward scale about the same anchor, so a factor of 2
            // becomes 0.5.
            ScaleSelection(selection, anchorPoint, (1 / scaleX), (1 / scaleY));

            NotifySelectionModified(selection);
            LayoutManager.ForceDraw();
            RecalculateShapeContent(selection, initialBounds, finalBounds);
        }

        public override bool CanExecute()
        {
            if (selection.Contains<ScanLayoutInfo>() && LayoutManager.Settings.LockScans)
                return false;
            else
                return base.CanExecute();
        }
    }
}
