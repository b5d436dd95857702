/*
 * Adds scan items from an import result to the layout. Each ScanLayoutInfo gets its bounds
 * recalculated and is registered with the renderer's scan manager. Items whose SourceType is
 * "CSCAN" also get a SegmentShape labelled with the scan's "Source Type" tag. Items of any other
 * type are skipped, and the view is redrawn once after the loop.
 */
namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    using ZENRITIX.Core.WPF;
    using ZENRITIX.CoreModules.Graphics.Shapes.Items;
    using ZENRITIX.CoreModules.ViewModels;
    using ZENRITIX.CoreModules.ViewModels.Documents;
    using ZENRITIX.CoreModules.Services;
    using ZENRITIX.Data.Controllers;
    using ZENRITIX.Data.EF;
    using Milabex.WPF.Core.UndoRedo;
    using System;

    public class AddImportedDataAction : LayoutAction
    {
        private ImportResult importResult;

        public AddImportedDataAction(LayoutManager layoutManager, ImportResult importResult) : base(layoutManager)
        {
            this.importResult = importResult;
        }

        protected override void ExecuteCore()
        {
            // One TagController serves every tag lookup in the loop and is disposed before the
            // redraw.
            using (var tagController = new TagController())
            {
                foreach (var item in this.importResult.LayoutItems)
                {
                    if (item is ScanLayoutInfo)
                    {
                        var attributeSourceType = tagController.GetTag((item as ScanLayoutInfo).ScanId, Data.Model.ObjectType.Scan, "Source Type");

                        // Falls back to "Unknown" when the scan has no "Source Type" tag. This
                        // value only labels the segment; the item's own SourceType below decides
                        // whether a segment is created.
                        string sourceType = "Unknown";

                        if (attributeSourceType != null)
                        {
                            sourceType = attributeSourceType.Value;
                        }

                        // Need to recalculate the item bounds
                        item.RecalculateBounds();

                        this.LayoutManager.Renderer.ScanManager.AddScanLayoutInfo(item as ScanLayoutInfo);

                        if (item.SourceType == "CSCAN")
                        {
                            var segment = new SegmentShape(sourceType, item as ScanLayoutInfo, this.LayoutManager);

                            this.LayoutManager.Renderer.ShapeManager.AddShape(segment, false);
                        }
                    }
                }
            }

            this.LayoutManager.ForceDraw();
        }

        protected override void UnExecuteCore()
        {
        }
    }
}
