/*
 * Moves the selection one step for an arrow key as an undoable action. The step is scaled by the
 * display zoom, and consecutive nudges of the same selection merge into one undo entry. The
 * constructor works on a clone of the selection, records its starting bounds and picks the delta.
 * A single section shape can instead move along or across its segment when the alternative-nudge
 * parameter is on. Execute moves the clone, records the final bounds, notifies, recomputes the
 * original selection's bounds, redraws and refreshes content. Undo moves the clone back by the
 * whole delta.
 */
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.Graphics.Shapes.Items;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.Core;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Services;
using System.Linq;
using System.Windows;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    public class NudgeSelectionAction : LayoutAction
    {
        private double dX;
        private double dY;
        /// <summary>
        /// Only used to recompute bounds after each move; the items themselves are moved through
        /// the clone.
        /// </summary>
        private Selection originalSelection;
        private Selection selection;
        /// <summary>
        /// True only when the selection holds exactly one item and that item is a SectionShape.
        /// </summary>
        private bool isSectionNudge;
        private Rect initialBounds;
        private Rect finalBounds;

        public NudgeSelectionAction(LayoutManager layoutManager, Selection selection, NudgeDirection direction) : base(layoutManager)
        {
            this.Name = Milabex.WPF.Localization.TranslationManager.Instance.Translate("Move_selection");

            this.originalSelection = selection;
            this.selection = selection.Clone();
            this.selection.CalculateBounds();
            // Bounds are recalculated just before this read, so the starting area reflects the
            // clone's current position.
            this.initialBounds = this.selection.WorldBounds.Value;
            

            if (this.selection.Count == 1 && this.selection.SelectedItems.First() is SectionShape)
                this.isSectionNudge = true;

            SharpDX.Vector2 nudgeDelta = GetNudgeDelta(direction);

            // The unit delta is multiplied by the display zoom; for example, Up at zoom 2 gives dX
            // = 0 and dY = 2.
            this.dX = nudgeDelta.X * this.LayoutManager.Renderer.DisplayZoom;
            this.dY = nudgeDelta.Y * this.LayoutManager.Renderer.DisplayZoom;

            
        }

        //Select which delta to use, there are two deltas for Section shapes
        private SharpDX.Vector2 GetNudgeDelta(NudgeDirection direction)
        {
            // The section-relative delta applies only when the user parameter is enabled and the
            // selection is a single section shape; otherwise the fixed axis deltas are used.
            if (ServiceManager.GetService<ZENRITIX.Core.Services.IConfigurationCache>().GetParameterValue<bool>(ZENRITIX.Data.Controllers.UserContext.ActiveUser, "param_EnableAlternativeNudge") &&  this.isSectionNudge)
                return GetSectionDelta(direction);

            //Each direction has a defined delta
            //Each delta matches a corresponding screen direction because the view is mirrored
            switch (direction)
            {
                case NudgeDirection.Up:
                    return new SharpDX.Vector2(0, 1);
                case NudgeDirection.Down:
                    return new SharpDX.Vector2(0, -1);
                case NudgeDirection.Left:
                    return new SharpDX.Vector2(-1, 0);
                case NudgeDirection.Right:
                    return new SharpDX.Vector2(1, 0);
                // An unrecognised direction yields a zero delta, so the nudge moves nothing.
                default:
                    return SharpDX.Vector2.Zero;
            }
        }

        //Section shapes (only used for escort profile diagrams) have a special case for arrow keys to allow a perpendicular direction
        private SharpDX.Vector2 GetSectionDelta(NudgeDirection direction)
        {
            SectionShape shape = this.selection.SelectedItems.First() as SectionShape;

            SharpDX.Vector2 p1 = shape.StartPoint.ToVector2();
            SharpDX.Vector2 p2 = shape.EndPoint.ToVector2();

            // The segment points from the end point toward the start point, and its normal is that
            // vector turned a quarter turn. For example, start (0,0) and end (2,0) give segment
            // (-2,0) and normal (0,2); after normalising, Up moves (0,1), Left moves (-1,0) and
            // Right moves (1,0).
            SharpDX.Vector2 segmentAB = p1 - p2;
            SharpDX.Vector2 normal = new SharpDX.Vector2(segmentAB.Y, -segmentAB.X);

            // Both vectors are normalised to unit length, so the step does not depend on the
            // section's length before the zoom scaling.
            normal.Normalize();
            segmentAB.Normalize();

            switch (direction)
            {
                case NudgeDirection.Up:
                    return normal;
                case NudgeDirection.Down:
                    return -normal;
                case NudgeDirection.Left:
                    return segmentAB;
                case NudgeDirection.Right:
                    return -segmentAB;
                default:
                    return SharpDX.Vector2.Zero;
            }
        }

        protected override void ExecuteCore()
        {
            MoveSelection(selection, dX, dY);
            // Bounds are recomputed after the move so finalBounds holds the new position that undo
            // and content refresh use.
            selection.CalculateBounds();
            this.finalBounds = selection.WorldBounds.Value;
            
            NotifySelectionModified(selection);
            originalSelection.CalculateBounds();
            LayoutManager.ForceDraw();

            RecalculateShapeContent(selection, this.initialBounds, this.finalBounds);
        }

        protected override void UnExecuteCore()
        {
            MoveSelection(selection, -dX, -dY);
            NotifySelectionModified(selection);
            originalSelection.CalculateBounds();
            LayoutManager.ForceDraw();

            // Passes the same two areas as execute, so content is refreshed over both the
            // moved-from and moved-to regions.
            RecalculateShapeContent(selection, initialBounds, finalBounds);
        }

        /// <summary>
        /// When the next action is a nudge of an equal selection, that nudge is executed here at
        /// once. Its delta is then added to this one, and its final bounds are adopted, so a single
        /// undo reverts the whole run. For example, three Right nudges at zoom 1 leave dX = 3. Any
        /// other action is not merged.
        /// </summary>
        public override bool TryToMerge(IAction followingAction)
        {
            if (followingAction is NudgeSelectionAction && this.selection.Equals((followingAction as NudgeSelectionAction).selection))
            {
                (followingAction as NudgeSelectionAction).ExecuteCore();

                this.dX +=  (followingAction as NudgeSelectionAction).dX;
                this.dY += (followingAction as NudgeSelectionAction).dY;
                this.finalBounds = (followingAction as NudgeSelectionAction).finalBounds;
                return true;
            }

            return false;
        }

        public override bool CanExecute()
        {
            // Refuses to move any selection containing a scan while the layout's LockScans setting
            // is on.
            if (this.selection.Contains<ScanLayoutInfo>() && this.LayoutManager.Settings.LockScans)
                return false;

            return base.CanExecute();
        }
    }
}
