using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;
using System.Linq;
using System.Windows;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    public class MoveSelectionAction : LayoutAction
    {
        private double dX;
        private double dY;
        private Selection selection;
        private Rect initialBounds;
        private Rect finalBounds;

        public MoveSelectionAction(LayoutManager layoutManager, Selection selection, Rect initialBounds, double dX, double dY) : base(layoutManager)
        {
            this.initialBounds = initialBounds;

            this.Name = TranslationManager.Instance.Translate("Move_selection");
            this.dX = dX;
            this.dY = dY;

            this.selection = selection.Clone();
            
            //Using (0,0) doesn't move the selection at all, but forces the transform artifacts to finalize
            MoveSelection(this.selection, 0, 0);
            
            NotifySelectionModified(this.selection);
            this.finalBounds = this.selection.WorldBounds.Value;
            this.LayoutManager.ForceDraw();
            RecalculateShapeContent(this.selection, this.initialBounds, this.finalBounds);
        }

        protected override void ExecuteCore()
        {
            MoveSelection(selection, dX, dY);
            NotifySelectionModified(selection);
            this.LayoutManager.ForceDraw();

            RecalculateShapeContent(selection, this.initialBounds, this.finalBounds);
        }

        protected override void UnExecuteCore()
        {
            MoveSelection(selection, -dX, -dY);
            NotifySelectionModified(selection);
            this.LayoutManager.ForceDraw();

            RecalculateShapeContent(selection, this.initialBounds, this.finalBounds);
        }

        public override bool CanExecute()
        {
            //Scans are locked to initial positions so they can be safely clipped
            //Therefore, scans can't be moved unless top layer is selected (special case when only manually applied clipping is functioning)
            if (this.selection.Contains<ScanLayoutInfo>() && this.LayoutManager.Settings.LockScans)
                return false;

            return base.CanExecute();
        }
    }
}
