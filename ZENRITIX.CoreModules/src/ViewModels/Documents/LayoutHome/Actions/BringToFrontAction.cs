/*
 * Raises selected shapes and scans in stacking order, either to the very top or by one step, and
 * undoes this by restoring a full snapshot of z-indices. The constructor records the ZIndex of
 * every listed shape and scan in one dictionary keyed by the item object, before anything moves.
 * Execute walks a cloned selection, takes group shapes down to their leaf shapes recursively and
 * calls the shape or scan manager for each item. Undo writes the stored values back rather than
 * reversing each move.
 */
using ZENRITIX.CoreModules.Graphics.Shapes.Items;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    public class BringToFrontAction : LayoutAction
    {
        private bool justOne;
        private Dictionary<object, int> storedZIndex = new Dictionary<object, int>();
        private Selection selection;
        private Rect initialBounds;

        public BringToFrontAction(LayoutManager layoutManager, bool justOne = false) : base(layoutManager)
        {
            this.initialBounds = layoutManager.Selection.WorldBounds.Value;

            if (justOne)
                Name = TranslationManager.Instance.Translate("Bring_forward_one");
            else
                Name = TranslationManager.Instance.Translate("Bring_to_front");

            this.justOne = justOne;

            this.selection = layoutManager.Selection.Clone();

            foreach (var shape in LayoutManager.Renderer.ShapeManager.ListShapes(true))
                this.storedZIndex[shape] = shape.ZIndex;

            foreach (var scan in LayoutManager.Renderer.ScanManager.ListScans())
                this.storedZIndex[scan] = scan.ZIndex;
        }

        protected override void ExecuteCore()
        {
            // Items are visited from the lowest ZIndex up, so the one that was highest is moved
            // last. When bringing to front, items at 3 and 5 move in that order and the 5 lands
            // above the 3, so their relative order is kept.
            foreach (var item in selection.SelectedItems.OrderBy(p => p.ZIndex))
            {
                if (item is IShape)
                {
                    if (justOne)
                        this.BringShapeForwardOne(item as IShape);
                    else
                        this.BringShapeToFront(item as IShape);
                }
                else if (item is ScanLayoutInfo)
                {
                    if (justOne)
                        LayoutManager.Renderer.ScanManager.ForwardOne(item as ScanLayoutInfo);
                    else
                        LayoutManager.Renderer.ScanManager.BringToFront(item as ScanLayoutInfo);

                }
            }

            NotifySelectionModified(selection);
            LayoutManager.ForceDraw();

            RecalculateShapeContent(selection, initialBounds, initialBounds);
        }
        private void BringShapeToFront(IShape shape)
        {
            GroupShape gs = shape as GroupShape;
            if (gs != null)
            {
                // A group gets no move of its own here. Each child is handled from the highest
                // ZIndex down, and nested groups recurse until plain shapes reach the shape
                // manager.
                foreach (var child in gs.GroupedItems.OrderByDescending(g => g.ZIndex))
                {
                    var cs = child as IShape;
                    if (cs != null)
                        this.BringShapeToFront(cs);
                }
            }
            else
                LayoutManager.Renderer.ShapeManager.BringToFront(shape);
        }

        private void BringScanToFront(ScanLayoutInfo scan)
        {
        }

        private void BringShapeForwardOne(IShape shape)
        {
            GroupShape gs = shape as GroupShape;
            if (gs != null)
            {
                foreach (var child in gs.GroupedItems.OrderByDescending(g => g.ZIndex))
                    if (child is IShape)
                        this.BringShapeForwardOne(child as IShape);
            }
            else
                LayoutManager.Renderer.ShapeManager.ForwardOne(shape as IShape);
        }

        protected override void UnExecuteCore()
        {
            foreach (var shape in LayoutManager.Renderer.ShapeManager.ListShapes(true))
                shape.ZIndex = this.storedZIndex[shape];

            foreach (var scan in LayoutManager.Renderer.ScanManager.ListScans())
            {
                // Scans that were not in the snapshot are left at their current ZIndex.
                if (this.storedZIndex.ContainsKey(scan))
                    scan.ZIndex = this.storedZIndex[scan];
            }

            NotifySelectionModified(selection);
            LayoutManager.ForceDraw();

            RecalculateShapeContent(selection, initialBounds, initialBounds);
        }
    }
}
