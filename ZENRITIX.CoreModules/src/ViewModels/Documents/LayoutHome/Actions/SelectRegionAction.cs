/*
 * Replaces the current selection with the ungrouped items that lie wholly inside a rectangle.
 * ExecuteCore clears the selection and asks the shape and scan managers for candidates in the
 * region. It filters them and adds the rest with selection events switched off, then re-enables
 * events and recalculates the selection bounds. The action reports that it cannot be undone.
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
    public class SelectRegionAction : LayoutAction
    {
        Rect region;

        public SelectRegionAction(LayoutManager layoutManager, Rect region)
            : base(layoutManager)
        {
            this.Name = TranslationManager.Instance.Translate("Select_region");
            this.region = region;
        }

        /// <summary>
        /// Pins count as not visible when the layout settings hide markers, so they are never
        /// picked up in that mode.
        /// </summary>
        private bool IsVisible(IShape shape)
        {
            if (shape is PinShape && LayoutManager.Settings.HideMarkers)
                return false;

            return true;
        }

        protected override void ExecuteCore()
        {
            LayoutManager.Selection.Clear();

            List<IShape> shapes = LayoutManager.Renderer.ShapeManager.ListShapes(region);
            List<ScanLayoutInfo> scans = LayoutManager.Renderer.ScanManager.ListScans(region);

            // Events stay off during the bulk add and are switched back on before CalculateBounds
            // runs.
            LayoutManager.Selection.DisableEvents();

            foreach (IShape shape in shapes)
            {
                if (IsVisible(shape))
                {
                    // Rect.Contains with a rectangle needs full containment. With a region of
                    // (0,0,100,100), a shape whose bounds run from (90,90) to (110,110) is left
                    // out. Resource files are never selected this way.
                    if (shape is ISelectable && shape.ObjectType != ObjectType.ResourceFile && region.Contains(shape.WorldBounds))
                    {
                        // Do not add grouped items
                        if ((shape as IGroupable).GroupId == 0)
                            LayoutManager.Selection.Add(shape as ISelectable);
                    }
                }
            }

            foreach (ScanLayoutInfo scanLayoutInfo in scans)
            {
                if (region.Contains(scanLayoutInfo.WorldBounds))
                {
                    if (scanLayoutInfo.GroupId == 0)
                        LayoutManager.Selection.Add(scanLayoutInfo);
                }
            }

            LayoutManager.Selection.EnableEvents();
            LayoutManager.Selection.CalculateBounds();
        }

        protected override void UnExecuteCore()
        {
        }

        public override bool CanUnExecute()
        {
            return false;
        }
    }
}
