/*
 * Fills the renderer with a layout's scans and shapes as an action that cannot be undone. Scans
 * are loaded and checked for legacy data that needs views. Shapes are then loaded, and a
 * SegmentShape is added for each scan, labelled from its "Source Type" tag. Scans are then placed
 * in groups and the groups are created. An attached DXF diagram may be loaded next. Finally,
 * fixed-size shapes are resized, content windows are refreshed and the view is redrawn. IsLoading
 * is set around the whole sequence.
 */
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.Graphics.Shapes.Items;
using ZENRITIX.CoreModules.Services;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.Core;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using System;
using System.Collections.Generic;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    public class LoadLayoutAction : LayoutAction
    {
        /// <summary>
        /// Lets the caller skip the CAD diagram even when the layout has one attached.
        /// </summary>
        private bool loadDXF;

        public LoadLayoutAction(LayoutManager layoutManager, bool loadDXF) : base(layoutManager)
        {
            this.Name = TranslationManager.Instance.Translate("Load_layout");
            this.loadDXF = loadDXF;
        }

        protected override void ExecuteCore()
        {
            LayoutManager.IsLoading = true;

            ScanGroupAnalyzer groupAnalyzer = new ScanGroupAnalyzer();
            List<ScanLayer> scanLayers = LayoutManager.Renderer.ScanManager.Load();
            // True when the analyzer created views for legacy scan data; the shape manager
            // receives this flag when it loads.
            bool createdViews = groupAnalyzer.CreateViewsForLegacyData(this.LayoutManager.Layout, this.LayoutManager.Renderer.ScanManager, scanLayers);

            LayoutManager.Renderer.ShapeManager.Load(this.LayoutManager, createdViews);

            using (TagController tagController = new TagController())
            {
                foreach (ScanLayoutInfo scan in LayoutManager.Renderer.ScanManager.ListScans())
                {
                    AttributeTag typeTag = tagController.GetTag(scan.ScanId, ObjectType.Scan, "Source Type");
                    // Falls back to "Unknown" when a scan has no "Source Type" tag.
                    string source = "Unknown";
                    if (typeTag != null)
                    {
                        source = typeTag.Value;
                    }

                    SegmentShape shape = new SegmentShape(source, scan, LayoutManager);
                    LayoutManager.Renderer.ShapeManager.AddShape(shape, false);
                }
            }

            // Runs only after every scan has its SegmentShape in the shape manager, and before the
            // groups are created.
            LayoutManager.Renderer.ScanManager.AddScansToGroups(LayoutManager);
            LayoutManager.Renderer.ShapeManager.CreateGroups();

            // An attachment id of 0 means no diagram; RemoveDiagramAction resets the id to 0 when
            // it detaches one.
            if (loadDXF && LayoutManager.Settings.DXFAttachmentId != 0)
            {
                try
                {
                    ServiceManager.GetService<IWindowManagerService>().WaitOutputWriteln("Loading CAD diagram");
                    using (AttachmentController attachmentController = new AttachmentController())
                    {
                        Attachment attachment = attachmentController.GetAttachment(LayoutManager.Settings.DXFAttachmentId);
                        if (attachment != null)
                        {
                            // Passes the current inverted-background setting so the loaded diagram
                            // matches it.
                            LayoutManager.Renderer.DXFRenderer.LoadDXF(attachment, LayoutManager.Settings.InvertBackground, true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A diagram failure is written to the wait output and the load continues with
                    // the remaining steps.
                    ServiceManager.GetService<IWindowManagerService>().WaitOutputWriteln(String.Format("Error loading diagram : '{0}'", ex.Message));
                }
            }

            //Ensure fixed sized shapes are the correct size for the zoom level after loading
            LayoutManager.Renderer.ShapeManager.UpdateFixedShapes(LayoutManager.Renderer.DisplayZoom);
            LayoutManager.Renderer.ShapeManager.RefreshContentWindows();
            LayoutManager.ForceDraw();


            LayoutManager.IsLoading = false;
        }

        protected override void UnExecuteCore()
        {
            throw new System.NotSupportedException();
        }
    }
}
