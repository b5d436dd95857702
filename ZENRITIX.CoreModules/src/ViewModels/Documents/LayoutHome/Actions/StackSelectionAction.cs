/*
 * Implements an undoable layout action that moves selected items so they sit edge to edge along
 * one axis. The constructor keeps a clone of the selection and records its bounds. ExecuteCore
 * sorts the items, moves each movable one against the previous one, stores every move, and records
 * the new bounds. UnExecuteCore moves each stored item back by the opposite amount. Both
 * directions notify that the selection changed, redraw, and recompute shape content from the
 * initial and final bounds. CanExecute refuses while the selection contains scans and the layout
 * settings lock scans.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ZENRITIX.Core.WPF;
using ZENRITIX.CoreModules.Graphics.Layouts;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using SharpDX;
using Milabex.WPF.Core;
using Milabex.WPF.Localization;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    /// <summary>
    /// Class with a stacking action used in the LayoutHome ribbon bar.
    /// </summary>
    public class StackSelectionAction : LayoutAction
    {
        /// <summary>
        /// One entry per moved item with its displacement, so undo can reverse it; the anchor item
        /// and non-movable items get no entry.
        /// </summary>
        private Dictionary<IMovable, Vector2> storedOffsets;
        private Selection selection;
        private TileDirection tileDirection;

        private Rect initialBounds;
        private Rect finalBounds;

        /// <summary>
        /// Initializes a stacking action in the LayoutHome ribbon bar.
        /// </summary>
        /// <param name="layoutManager">A layout manager.</param>
        /// <param name="selection">Layout items to stack.</param>
        /// <param name="tileDirection">Direction of the stacking.</param>
        public StackSelectionAction(LayoutManager layoutManager, Selection selection, TileDirection tileDirection) : base(layoutManager)
        {
            Name = TranslationManager.Instance.Translate("Stack_selection");
            // The action works on its own clone and calculates its bounds at once, so
            // initialBounds is taken before any item moves.
            this.selection = selection.Clone();
            this.selection.CalculateBounds();
            this.initialBounds = this.selection.WorldBounds.Value;
            this.tileDirection = tileDirection;
        }

        /// <summary>
        /// Carries out the action for stacking.
        /// </summary>
        protected override void ExecuteCore()
        {
            Stack(tileDirection);
            this.selection.CalculateBounds();
            // The bounds after stacking are kept so that undo can pass the same initial/final pair
            // to RecalculateShapeContent.
            this.finalBounds = this.selection.WorldBounds.Value;
            NotifySelectionModified(selection);
            this.LayoutManager.ForceDraw();
            this.RecalculateShapeContent(selection, initialBounds, finalBounds);
        }

        /// <summary>
        /// Stacks the selection of layout items.
        /// </summary>
        /// <param name="tileDirection">Stacking directino.</param>
        private void Stack(TileDirection tileDirection)
        {
            IEnumerable<ISelectable> items = null;

            // Horizontal sorts by Left ascending; Vertical sorts by Top descending.
            switch (tileDirection)
            {
                case TileDirection.Horizontal:
                    items = selection.SelectedItems.OrderBy(x => x.WorldBounds.Left);
                    break;
                case TileDirection.Vertical:
                    items = selection.SelectedItems.OrderByDescending(x => x.WorldBounds.Top);
                    break;
            }

            ISelectable previous = null;

            storedOffsets = new Dictionary<IMovable, Vector2>();

            foreach (var item in items)
            {
                var movable = item as IMovable;
                if (movable != null)
                {
                    // The first movable item in sort order has no predecessor and stays where it
                    // is as the anchor.
                    if (previous != null)
                    {
                        // Get offset
                        switch (tileDirection)
                        {
                            case TileDirection.Horizontal:
                                // Example: previous has Right 10 and item has Left 15, so offsetX
                                // = 5 and the item moves by -5 to Left 10; an overlapping item
                                // with Left 8 gets offsetX -2 and moves right by 2.
                                var offsetX = item.WorldBounds.Left - previous.WorldBounds.Right;
                                movable.Move(-offsetX, 0);
                                // Vector2 holds floats, so the stored offset, and with it the undo
                                // move, is the float-rounded value.
                                storedOffsets[movable] = new Vector2((float)-offsetX, 0);
                                break;
                            case TileDirection.Vertical:
                                // Example: previous has Top 20 and item has Bottom 26, so offsetY
                                // = 6 and moving by -6 puts the item's Bottom at 20, on the
                                // previous item's Top.
                                var offsetY = item.WorldBounds.Bottom - previous.WorldBounds.Top;
                                movable.Move(0, -offsetY);
                                storedOffsets[movable] = new Vector2(0, (float) -offsetY);
                                break;
                        }
                    }

                    // previous advances only for movable items, so a non-movable item never
                    // becomes the anchor for the next one.
                    previous = item;
                }
            }

            // These are the live selection's bounds; the action's clone is recalculated separately
            // in ExecuteCore.
            LayoutManager.Selection.CalculateBounds();
            LayoutManager.ForceDraw();
        }

        /// <summary>
        /// Undoes the action of stacking.
        /// </summary>
        protected override void UnExecuteCore()
        {
            // Only items that were moved are in the dictionary, so the anchor and non-movable
            // items are left alone.
            foreach (var movable in storedOffsets.Keys)
            {
                var offset = storedOffsets[movable];
                movable.Move(-offset.X, -offset.Y);
            }

            this.NotifySelectionModified(selection);
            this.LayoutManager.ForceDraw();
            // The initial and final bounds are passed in the same order as in ExecuteCore.
            this.RecalculateShapeContent(selection, initialBounds, finalBounds);
        }

        /// <summary>
        /// Checks whether the action can be executed.
        /// </summary>
        /// <returns>Boolean value representing the check.</returns>
        public override bool CanExecute()
        {
            // Any ScanLayoutInfo in the selection blocks the action while scans are locked;
            // otherwise the base class decides.
            if (this.selection.Contains<ScanLayoutInfo>() && this.LayoutManager.Settings.LockScans)
            {
                return false;
            }

            return base.CanExecute();
        }
    }
}
