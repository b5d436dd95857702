/*
 * Aligns every movable item in a selection to one edge of the selection's bounding box, as an
 * undoable step. The constructor clones the selection and records its bounds. ExecuteCore moves
 * each IMovable so that its chosen edge meets that recorded edge, and stores the offset for each
 * item. UnExecuteCore applies the stored offsets negated. Items that are not IMovable stay where
 * they are.
 */
namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    using ZENRITIX.Core.WPF;
    using ZENRITIX.Data.EF;
    using ZENRITIX.Data.Model;
    using Milabex.WPF.Core;
    using Milabex.WPF.Core.UndoRedo;
    using Milabex.WPF.Localization;
    using SharpDX;
    using System.Collections.Generic;
    using System.Windows;

    public class AlignSelectionAction : LayoutAction
    {
        /// <summary>
        /// Holds the offsets applied in the last Execute, keyed by item. UnExecute reads it, so
        /// Execute must run first.
        /// </summary>
        private Dictionary<IMovable, Vector2> storedOffsets;

        private Selection selection;

        private AlignDirection alignDirection;

        private Rect initialBounds;
        private Rect finalBounds;

        public AlignSelectionAction(LayoutManager layoutManager, Selection selection, AlignDirection alignDirection)
            : base(layoutManager)
        {
            this.Name = TranslationManager.Instance.Translate("Align_selection");

            this.selection = selection.Clone();

            this.selection.CalculateBounds();

            // Alignment targets come from these bounds, which are fixed at construction and not
            // measured again during Execute.
            this.initialBounds = this.selection.WorldBounds.Value;

            this.alignDirection = alignDirection;
        }

        #region LayoutAction Members.

        protected override void ExecuteCore()
        {
            // Recreated on each Execute, so a redo after undo stores only the new offsets.
            this.storedOffsets = new Dictionary<IMovable, Vector2>();

            foreach (var shape in this.selection.SelectedItems)
            {
                var movable = shape as IMovable;

                if (movable != null)
                {
                    switch (this.alignDirection)
                    {
                        case AlignDirection.Left:
                        {
                            this.AlignLeft(movable, shape.WorldBounds, this.initialBounds);

                            break;
                        }

                        case AlignDirection.Right:
                        {
                            this.AlignRight(movable, shape.WorldBounds, this.initialBounds);

                            break;
                        }

                        case AlignDirection.Bottom:
                        {
                            this.AlignBottom(movable, shape.WorldBounds, this.initialBounds);

                            break;
                        }

                        case AlignDirection.Top:
                        {
                            this.AlignTop(movable, shape.WorldBounds, this.initialBounds);

                            break;
                        }
                    }
                }
            }

            // Bounds are recalculated after all moves so that finalBounds reflects the aligned
            // layout.
            this.selection.CalculateBounds();

            this.finalBounds = this.selection.WorldBounds.Value;

            this.NotifySelectionModified(this.selection);

            this.LayoutManager.ForceDraw();

            RecalculateShapeContent(this.selection, initialBounds, finalBounds);
        }

        /// <summary>
        /// Example: with alignBounds.Left at 100 and movableBounds.Left at 140, distance is -40, so
        /// the item moves 40 to the left and -40 is stored.
        /// </summary>
        private void AlignLeft(IMovable movable, Rect movableBounds, Rect alignBounds)
        {
            // Get the distance to move
            var distance = alignBounds.Left - movableBounds.Left;

            movable.Move(distance, 0);

            this.storedOffsets[movable] = new Vector2((float)distance, 0);
        }

        private void AlignRight(IMovable movable, Rect movableBounds, Rect alignBounds)
        {
            var distance = alignBounds.Right - movableBounds.Right;

            movable.Move(distance, 0);

            this.storedOffsets[movable] = new Vector2((float)distance, 0);
        }

        /// <summary>
        /// Moves the item by alignBounds.Top minus its own Top so the two Top values match. For
        /// example, an align Top of 10 and an item Top of 30 give distance 20 and a move of (0,
        /// -20).
        /// </summary>
        private void AlignBottom(IMovable movable, Rect movableBounds, Rect alignBounds)
        {
            // Get the distance to move
            var distance = -alignBounds.Top + movableBounds.Top;

            movable.Move(0, -distance);

            this.storedOffsets[movable] = new Vector2(0, -(float)distance);
        }

        /// <summary>
        /// Matches the Bottom values the same way. For example, an align Bottom of 200 and an item
        /// Bottom of 150 give distance -50 and a move of (0, 50).
        /// </summary>
        private void AlignTop(IMovable movable, Rect movableBounds, Rect alignBounds)
        {
            var distance = -alignBounds.Bottom + movableBounds.Bottom;

            movable.Move(0, -distance);

            this.storedOffsets[movable] = new Vector2(0, -(float)distance);
        }

        protected override void UnExecuteCore()
        {
            // Each stored item moves back by its negated offset, so one undo restores every
            // position that Execute changed.
            foreach (var movable in this.storedOffsets.Keys)
            {
                var offset = this.storedOffsets[movable];

                movable.Move(-offset.X, -offset.Y);
            }

            this.NotifySelectionModified(this.selection);

            this.LayoutManager.ForceDraw();

            RecalculateShapeContent(this.selection, initialBounds, finalBounds);
        }

        #endregion LayoutAction Members.
    }
}
