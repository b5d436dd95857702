/*
 * Imports a DXF or DWG drawing as the layout's CAD diagram. After the user accepts the import
 * dialog with a path, a wait message is shown. A background task then removes any existing
 * diagram, stores the file as an attachment, writes the attachment id, scale and offsets into the
 * layout settings, and loads the drawing into the renderer. Failures are shown as a warning, the
 * wait message is hidden either way, and the import cannot be undone.
 */
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.Graphics.Rendering;
using ZENRITIX.CoreModules.ViewModels.Dialogs;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using System;
using System.IO;
using System.Threading.Tasks;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    public class ImportDiagramAction : LayoutAction
    {
        public ImportDiagramAction(LayoutManager layoutManager) : base(layoutManager)
        {
            Name = TranslationManager.Instance.Translate("Import_diagram");
        }

        /// <summary>
        /// As an async void method, ExecuteCore returns to its caller at the await, before the
        /// import finishes. Exceptions from the task are rethrown at the await and caught below.
        /// </summary>
        protected async override void ExecuteCore()
        {
            
            ImportDXFDialogViewModel dialogViewModel = new ImportDXFDialogViewModel(LayoutManager);
            bool? result = ServiceManager.GetService<IWindowManagerService>().ShowDialog(TranslationManager.Instance.Translate("Import_diagram"), "\\Views\\Images\\Toolbar\\import_diagram.png", dialogViewModel);

            if (result.HasValue && result.Value == true && !string.IsNullOrWhiteSpace(dialogViewModel.DXFPath))
            {
                ServiceManager.GetService<IWindowManagerService>().ShowWaitMessage("Loading CAD drawing", false, false, true);

                try
                {
                    await Task.Run(() =>
                    {
                        // A loaded diagram is first removed through the action manager, so the
                        // settings hold only the newly imported attachment id.
                        if (LayoutManager.Settings.DXFAttachmentId != 0)
                            LayoutManager.ActionManager.Execute(new RemoveDiagramAction(LayoutManager));

                        using (Data.Controllers.AttachmentController ctl = new Data.Controllers.AttachmentController())
                        {
                            string path = dialogViewModel.DXFPath;

                            // The extension is compared in lower case, so "plan.DWG" selects
                            // DWGAttachment, while any other extension, including .dxf, selects
                            // DXFAttachment.
                            string connection = Path.GetExtension(path).ToLower() == ".dwg" ? "DWGAttachment" : "DXFAttachment";

                            var attachment = ServiceManager.GetService<IFileManagerService>()
                                .AddAttachment(connection, path, Data.Model.AttachmentType.DXFModel, LayoutManager.Layout.Id, Data.Model.ObjectType.Layout);
                            ctl.AddAttachment(attachment);
                            LayoutManager.Settings.DXFAttachmentId = attachment.Id;
                            LayoutManager.Settings.DXFScale = dialogViewModel.DXFScale;
                            // Offsets are converted from the dialog's large unit to millimetres
                            // and divided by 1000, the same stored form that
                            // EditDiagramPropertiesAction reads back.
                            LayoutManager.Settings.DXFXOffset = LayoutManager.MeasurementUnit.ToMMFromLargeUnit(dialogViewModel.DXFXOffset) / 1000;
                            LayoutManager.Settings.DXFYOffset = LayoutManager.MeasurementUnit.ToMMFromLargeUnit(dialogViewModel.DXFYOffset) / 1000;
                            LayoutManager.Renderer.DXFRenderer.LoadDXF(attachment, LayoutManager.Settings.InvertBackground);
                            LayoutManager.ForceDraw();
                        }

                    });
                }
                catch (Exception ex)
                {
                    ServiceManager.GetService<IWindowManagerService>().ShowWarning(ex.Message);
                }

                ServiceManager.GetService<IWindowManagerService>().HideWaitMessage();
            }
        }

        protected override void UnExecuteCore()
        {
            throw new NotSupportedException();
        }

        private void ImportDiagram()
        {
        }
    }
}
