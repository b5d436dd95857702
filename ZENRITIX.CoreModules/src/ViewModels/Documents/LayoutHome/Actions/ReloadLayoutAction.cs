/*
 * Clears the scan and shape managers and rebuilds them from storage as an action that cannot be
 * undone. It follows the same sequence as LoadLayoutAction, with a few differences. The list
 * returned by the scan load is not analysed for legacy views, and the shape manager always loads
 * with false. An attached diagram is always reloaded. Fixed-size shapes are not resized, content
 * windows are not refreshed, and IsLoading is not changed.
 */
using Milabex.WPF.Core.UndoRedo;
using System;
using Milabex.Core;
using Milabex.WPF.Services;
using Milabex.WPF.Localization;
using Milabex.WPF.Math.Geometry;
using SharpDX;
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.Graphics.Shapes.Items;
using ZENRITIX.CoreModules.Services;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using ZENRITIX.Core.Services;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    public class ReloadLayoutAction : LayoutAction
    {
        public ReloadLayoutAction(LayoutManager layoutManager) : base(layoutManager)
        {
            this.Name = TranslationManager.Instance.Translate("Reload_layout");
        }

        protected override void ExecuteCore()
        {
            // Both managers are emptied first, so the reload starts from no scans and no shapes.
            LayoutManager.Renderer.ScanManager.Clear();
            LayoutManager.Renderer.ShapeManager.Clear();

            LayoutManager.Renderer.ScanManager.Load();
            // Passes false where LoadLayoutAction passes the result of its legacy-view analysis.
            LayoutManager.Renderer.ShapeManager.Load(LayoutManager, false);

            using (TagController tagController = new TagController())
            {
                foreach (ScanLayoutInfo scan in LayoutManager.Renderer.ScanManager.ListScans())
                {
                    AttributeTag typeTag = tagController.GetTag(scan.ScanId, ObjectType.Scan, "Source Type");
                    string source = "Unknown";
                    if (typeTag != null)
                    {
                        source = typeTag.Value;
                    }

                    SegmentShape shape = new SegmentShape(source, scan, LayoutManager);
                    // Recreates a SegmentShape for each scan, labelled "Unknown" when the scan has
                    // no "Source Type" tag.
                    LayoutManager.Renderer.ShapeManager.AddShape(shape, false);
                }
            }

            LayoutManager.Renderer.ScanManager.AddScansToGroups(LayoutManager);
            LayoutManager.Renderer.ShapeManager.CreateGroups();

            // There is no flag to skip the diagram; any nonzero attachment id is reloaded.
            if (LayoutManager.Settings.DXFAttachmentId != 0)
            {
                try
                {
                    ServiceManager.GetService<IWindowManagerService>().WaitOutputWriteln("Loading CAD diagram");
                    using (AttachmentController attachmentController = new AttachmentController())
                    {
                        Attachment attachment = attachmentController.GetAttachment(LayoutManager.Settings.DXFAttachmentId);
                        if (attachment != null)
                        {
                            LayoutManager.Renderer.DXFRenderer.LoadDXF(attachment, LayoutManager.Settings.InvertBackground, true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A diagram failure is only reported, and the method still goes on to redraw.
                    ServiceManager.GetService<IWindowManagerService>().WaitOutputWriteln(String.Format("Error loading diagram : '{0}'", ex.Message));
                }
            }
            LayoutManager.ForceDraw();
        }

        protected override void UnExecuteCore()
        {
            throw new System.NotSupportedException();
        }
    }
}
