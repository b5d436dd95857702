/*
 * Detaches the layout's DXF diagram as an action that cannot be undone. When an attachment id is
 * set, the stored file is removed through the file manager service and its record through
 * AttachmentController. The renderer then unloads the diagram, the diagram settings are reset and
 * the view is redrawn.
 */
using ZENRITIX.CoreModules.Graphics.Shapes.Canvas;
using ZENRITIX.CoreModules.Graphics.Shapes.Items;
using ZENRITIX.CoreModules.Messages;
using ZENRITIX.CoreModules.Views;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.Model;
using Microsoft.Win32;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;
using Milabex.WPF.Messages;
using Milabex.WPF.Services;
using System;
using System.Windows;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    public class RemoveDiagramAction : LayoutAction
    {
        public RemoveDiagramAction(LayoutManager layoutManager): base(layoutManager)
        {
            this.Name = TranslationManager.Instance.Translate("Remove_diagram");
        }

        protected override void ExecuteCore()
        {
            // An id of 0 means no diagram is attached, and the action then does nothing.
            if (this.LayoutManager.Settings.DXFAttachmentId != 0)
            {
                using (AttachmentController attachmentController = new AttachmentController())
                {
                    try
                    {
                        // The file is removed before the metadata record that describes it.
                        var attachment = attachmentController.GetAttachment(this.LayoutManager.Settings.DXFAttachmentId);

                        //Delete the file
                        Milabex.WPF.Services.ServiceManager.GetService<ZENRITIX.Core.Services.IFileManagerService>().RemoveAttachment(attachment);

                        //Delete the metadata
                        attachmentController.RemoveAttachment(attachment);
                    }
                    catch (Exception)
                    {
                        // A failure in either deletion only shows a warning; the renderer is still
                        // unloaded and the settings are still reset.
                        Milabex.WPF.Services.ServiceManager.GetService<ZENRITIX.Core.Services.IWindowManagerService>().ShowWarning("Unable to remove existing attachment data");
                    }

                    this.LayoutManager.Renderer.DXFRenderer.UnLoad();
                    // Sets the id to 0, the scale to 1 and the X offset to 0; other settings such
                    // as InvertBackground keep their values.
                    this.LayoutManager.Settings.DXFAttachmentId = 0;
                    this.LayoutManager.Settings.DXFScale = 1;
                    this.LayoutManager.Settings.DXFXOffset = 0;

                    this.LayoutManager.ForceDraw();
                }
            }
        }

        protected override void UnExecuteCore()
        {
            throw new System.NotSupportedException();
        }
    }
}
