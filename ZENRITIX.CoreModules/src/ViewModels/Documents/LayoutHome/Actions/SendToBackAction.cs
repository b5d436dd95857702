/*
 * Moves the selected items one step back, or all the way to the back, in the stacking order, and
 * undoes this from a snapshot. The constructor clones the selection and records its bounds and the
 * ZIndex of every shape and scan. ExecuteCore hands each item, or each member of a group, to the
 * shape or scan manager's BackOne or SendToBack. UnExecuteCore writes the snapshot back. Both
 * finish by reporting the selection, redrawing and recalculating shape content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Milabex.WPF.Core.UndoRedo;
using ZENRITIX.CoreModules.Views.Documents.LayoutHome;
using Milabex.WPF.Services;
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.Graphics.Renderers.Tools;
using Milabex.Core;
using ZENRITIX.CoreModules.Graphics.Shapes.Items;
using Milabex.Collections;
using ZENRITIX.Data.Model;
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.Data.EF;
using Milabex.WPF.Localization;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    public class SendToBackAction : LayoutAction
    {
        /// <summary>
        /// Chooses between one step back and the very back, and also picks the action's display
        /// name.
        /// </summary>
        bool justOne;
        Selection selection;
        Rect initialBounds;

        public Dictionary<Object, int> storedZIndex = new Dictionary<object, int>();

        public SendToBackAction(LayoutManager layoutManager, Selection selection, bool justOne = false)
            : base(layoutManager)
        {
            this.selection = selection.Clone();

            // WorldBounds is nullable and .Value throws when it is null, so the cloned selection
            // must produce bounds here.
            this.selection.CalculateBounds();
            this.initialBounds = this.selection.WorldBounds.Value;

            if (justOne)
                this.Name = TranslationManager.Instance.Translate("Move back one");
            else
                this.Name = TranslationManager.Instance.Translate("Send_to_back");

            this.justOne = justOne;

            // The snapshot covers all shapes and scans, not only the selected ones, so undo can
            // reset whatever the managers changed.
            foreach (IShape shape in LayoutManager.Renderer.ShapeManager.ListShapes(true))
                storedZIndex[shape] = shape.ZIndex;

            foreach (ScanLayoutInfo scanLayoutInfo in LayoutManager.Renderer.ScanManager.ListScans())
                storedZIndex[scanLayoutInfo] = scanLayoutInfo.ZIndex;
        }

        protected override void ExecuteCore()
        {
            // Items are processed in ascending ZIndex: with A at 2 and B at 5, A is handed to the
            // manager before B.
            foreach (ISelectable item in selection.SelectedItems.OrderBy((p) => { return p.ZIndex; }))
            {

                if (item is IShape)
                {
                    if (justOne)
                        SendShapeBackOne(item as IShape);
                    else
                        SendShapeToBack(item as IShape);
                }
                else if (item is ScanLayoutInfo)
                {
                    if (justOne)
                        LayoutManager.Renderer.ScanManager.BackOne(item as ScanLayoutInfo);
                    else
                        LayoutManager.Renderer.ScanManager.SendToBack(item as ScanLayoutInfo);
                }
            }

            NotifySelectionModified(selection);
            LayoutManager.ForceDraw();

            // Reordering leaves the bounds unchanged, so the initial bounds are passed as both the
            // old and the new rectangle.
            RecalculateShapeContent(selection, initialBounds, initialBounds);
        }

        /// <summary>
        /// A group itself is not moved; its members are. They go recursively in ascending ZIndex,
        /// shapes through the ShapeManager and scans through the ScanManager.
        /// </summary>
        private void SendShapeBackOne(IShape shape)
        {
            if (!(shape is GroupShape))
            {
                LayoutManager.Renderer.ShapeManager.BackOne(shape);
                return;
            }

            foreach (IGroupable child in (shape as GroupShape).GroupedItems.OrderBy((g) => { return g.ZIndex; }))
            {
                if (child is IShape)
                    SendShapeBackOne(child as IShape);
                else
                    LayoutManager.Renderer.ScanManager.BackOne(child as ScanLayoutInfo);
            }
        }

        /// <summary>
        /// Same recursion as SendShapeBackOne, but each member is sent fully to the back.
        /// </summary>
        private void SendShapeToBack(IShape shape)
        {
            if (!(shape is GroupShape))
            {
                LayoutManager.Renderer.ShapeManager.SendToBack(shape);
                return;
            }

            foreach (IGroupable child in (shape as GroupShape).GroupedItems.OrderBy((g) => { return g.ZIndex; }))
            {
                if (child is IShape)
                    SendShapeToBack(child as IShape);
                else
                    LayoutManager.Renderer.ScanManager.SendToBack(child as ScanLayoutInfo);
            }
        }

        protected override void UnExecuteCore()
        {
            foreach (IShape shape in LayoutManager.Renderer.ShapeManager.ListShapes(true))
                shape.ZIndex = storedZIndex[shape];

            foreach (ScanLayoutInfo scanLayoutInfo in LayoutManager.Renderer.ScanManager.ListScans())
            {
                if(storedZIndex.ContainsKey(scanLayoutInfo))
                    scanLayoutInfo.ZIndex = storedZIndex[scanLayoutInfo];
            }

            NotifySelectionModified(selection);
            LayoutManager.ForceDraw();

            RecalculateShapeContent(selection, initialBounds, initialBounds);
        }
    }
}
