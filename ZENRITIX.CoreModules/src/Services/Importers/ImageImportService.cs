/*
 * Imports BMP, GIF, JPG and PNG files as scans, each with a single image layer. For each file, in
 * the order given, ImportFile records a scan, its tags, a layer and a layout entry through data
 * controllers. It then loads the image through a MipRenderer shared by the whole batch, writes the
 * full-size texture as mip level 0 and writes three more levels, each generated from the previous
 * one, using the base class writers. The new scan and layout entry are appended to the caller's
 * ImportResult only after every step for that file succeeds, and batch progress is published after
 * each file.
 */
using ZENRITIX.Core.Events;
using Milabex.WPF.Services;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.Graphics;
using ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using NLog;
using SharpDX.Toolkit.Graphics;
using System;
using System.Collections.Generic;
using System.IO;

namespace ZENRITIX.CoreModules.Services.Importers
{
    /// <summary>
    /// Imports standard bitmap image files as scans
    /// </summary>
    public class ImageImportService : BaseImportService, IImportService
    {
        #region implemented abstracts
        public override int DeviceId { get => 9998; }
        #endregion

        private Logger logger = LogManager.GetLogger("ImageImportService");

        public ImageImportService()
        {
        }

        public override string ToString()
        {
            return "Bitmap Image (*.bmp,*.gif,*.jpg,*.png)";
        }

        /// <summary>
        /// Uses the pipe-separated description|pattern pairs of standard file dialogs; the first
        /// pair combines all four extensions.
        /// </summary>
        public override string FileFilter
        {
            get
            {
                return "Image files (*.bmp,*.gif,*.jpg,*.png)|*.bmp;*.gif;*.jpg;*.png" +
                    "|BMP files (*.bmp)|*.bmp" +
                    "|GIF files (*.gif)|*.gif" +
                    "|JPG files (*.jpg)|*.jpg" +
                    "|PNG files (*.png)|*.png";
            }
        }

        public override string DeviceDescription
        {
            get
            {
                return "Standardised bitmap image file types";
            }
        }

        /// <summary>
        /// Makes one GetFiles call per extension, so the list holds all BMPs, then GIFs, JPGs and
        /// PNGs, each group in the order GetFiles returns it. Subfolders are not searched, and
        /// GetSortedFiles is not applied.
        /// </summary>
        public override void ImportFolder(Inspection inspection, Layout layout, ImportOptions options, ICustomImportOptions customOptions, string folder, ImportResult result)
        {
            // Get all image files in the folder
            List<string> filePaths = new List<string>();
            filePaths.AddRange(Directory.GetFiles(folder, "*.bmp"));
            filePaths.AddRange(Directory.GetFiles(folder, "*.gif"));
            filePaths.AddRange(Directory.GetFiles(folder, "*.jpg"));
            filePaths.AddRange(Directory.GetFiles(folder, "*.png"));
            
            ImportFiles(inspection, layout, options, customOptions, filePaths.ToArray(), result);

        }

        /// <summary>
        /// One MipRenderer serves every file and is disposed when the loop ends or an exception
        /// escapes. Progress is finished files over the total, so 4 files publish 0.25, 0.5, 0.75
        /// and 1.0. An exception from ImportFile stops the batch before the completion messages are
        /// written; an empty array publishes no progress but still writes them.
        /// </summary>
        public override void ImportFiles(Inspection inspection, Layout layout, ImportOptions options, ICustomImportOptions customOptions, string[] filePaths, ImportResult result)
        {
            using (MipRenderer renderer = new MipRenderer())
            {
                int count = 0;
                foreach (var filePath in filePaths)
                {
                    ImportFile(inspection, layout, options, customOptions, filePath, renderer, result);

                    // Publish progress event
                    double progress = ((double)(count + 1)) / (double)filePaths.Length;
                    ServiceManager.GetService<IEventAggregator>().GetEvent<ImportProgressEvent>().Publish(new ProgressEventArgs(progress));
                    count++;

                }
            }
            WriteProgressMessage("Import completed");
            // The literal "!!" is published as a separate Information message after status lines,
            // here and in ImportFile.
            WriteProgressMessage("!!");
        }

        /// <summary>
        /// Copies in 16384-byte chunks without publishing progress; being private, it hides the
        /// base class's protected method of the same name within this class.
        /// </summary>
        private void CopyWithProgress(FileStream source, FileStream dest)
        {
            byte[] buffer = new byte[16384];
            long bytesReadTotal = 0;
            int bytesRead = 0;
            do
            {
                bytesRead = source.Read(buffer, 0, buffer.Length);
                if (bytesRead > 0)
                {
                    dest.Write(buffer, 0, bytesRead);
                    bytesReadTotal += bytesRead;
                }
            } while (bytesRead > 0);
            dest.Flush();
        }

        private void ImportFile(Inspection inspection, Layout layout, ImportOptions options, ICustomImportOptions customOptions, string filePath, MipRenderer mipRenderer, ImportResult result)
        {
            try
            {
                // Get the file containing the data
                FileInfo fileInfo = new System.IO.FileInfo(filePath);



                // All three controllers stay alive for the whole file import and are disposed
                // together when it finishes or throws.
                using (TagController tagController = new TagController())
                {
                    using (ScanController scanController = new ScanController())
                    {
                        using (LayoutController layoutController = new LayoutController())
                        {
                            // FileId is a fresh GUID that names every intermediary file written
                            // for this scan. Id is not set here and is read only after AddScan has
                            // been called.
                            Scan scan = new Scan
                            {
                                FileId = Guid.NewGuid(),
                                InspectionId = inspection.Id,
                                Name = GetNameFromPath(filePath),
                                SourceType = "IMAGE",
                                LastWriteTime = fileInfo.LastWriteTime,
                                DeviceId = DeviceId
                            };

                            WriteProgressMessage(string.Format("Importing \"{0}\"", scan.Name));
                            WriteProgressMessage("!!");

                            // The path is upper-cased before the test, so .png, .PNG and .Png all
                            // set FlipRGBChannels, which is copied into the layout entry below.
                            if (filePath.ToUpper().EndsWith(".PNG"))
                            {
                                scan.FlipRGBChannels = true;
                            }

                            // Create new scan
                            scanController.AddScan(scan);

                            // Add tags
                            tagController.AddTag(scan, "Notes", "", TagGroup.Information, TagDataType.String);
                            tagController.AddTag(scan, "Source Type", "Image", TagGroup.Information, TagDataType.String);

                            // Load image into a texture
                            Texture2D imageTexture = mipRenderer.Content.Load<Texture2D>(filePath);
                            // Wraps the loaded texture's Direct3D resource as a render target so
                            // that it can be the first input to GenerateImageMip. The loop
                            // disposes this wrapper after the first pass, while imageTexture is
                            // disposed separately at the end.
                            RenderTarget2D scanTexture = RenderTarget2D.New(mipRenderer.GraphicsDevice, (SharpDX.Direct3D11.Texture2D)(SharpDX.Direct3D11.Resource)imageTexture);

                            // Create scanlayer info
                            ScanLayer scanLayer = new ScanLayer
                            {
                                LayerNumber = 1,
                                ScanId = scan.Id,
                                ScanFileId = scan.FileId,
                                GateName = "Image",
                                GateType = (int)ZENRITIX.Data.MeasurementDataType.Image,

                            };

                            // GateName "Image" makes the base class writers leave the gate out of
                            // the file name.
                            WriteProgressMessage(string.Format("Creating layer \"{0}\"", scanLayer.GateName));

                            // Process the data
                            scanController.AddScanLayer(scanLayer);

                            // Width and height come from the loaded texture and are saved by
                            // UpdateScan after the layer has been added; the layout entry below
                            // copies them into ScaleX and ScaleY.
                            scan.Width = imageTexture.Description.Width;
                            scan.Height = imageTexture.Description.Height;

                            scanController.UpdateScan(scan);

                            // Create layout info
                            ScanLayoutInfo scanLayoutInfo = new ScanLayoutInfo()
                            {
                                LayoutId = layout.Id,
                                ScanId = scan.Id,
                                FileId = scan.FileId,
                                Rotation = 0,
                                ScaleX = (int)scan.Width,
                                ScaleY = (int)scan.Height,
                                SizeX = (int)scan.DataWidth,
                                SizeY = (int)scan.DataHeight,
                                SourceType = scan.SourceType,
                                Direction = (int)ScanLayerDirection.Vertical,
                                ScanLastWriteTime = fileInfo.LastWriteTime,
                                FlipRGBChannels = scan.FlipRGBChannels
                            };
                            layoutController.AddScanLayoutInfo(scanLayoutInfo);
                            // These references are assigned after AddScanLayoutInfo returns, so
                            // the entry handed back in result carries them.
                            scanLayoutInfo.Layout = layout;
                            scanLayoutInfo.Scan = scan;

                            // Write render target out to file
                            WriteTextureToFile(mipRenderer.GraphicsDevice, scan, scanLayer, 0, imageTexture);

                            // Generate mips
                            for (int i = 0; i < 3; i++)
                            {
                                RenderTarget2D mipTexture = mipRenderer.GenerateImageMip(scanTexture);
                                scanTexture.Dispose();

                                // Write the file
                                WriteRenderTargetToFile(mipRenderer.GraphicsDevice, scan, scanLayer, (i + 1), mipTexture);
                                scanTexture = mipTexture;
                            }

                            scanTexture.Dispose();
                            imageTexture.Dispose();

                            // Reached only when every step above has succeeded, so a failed file
                            // adds nothing to result, even though its scan and layer were already
                            // passed to the controllers.
                            result.ImportedScans.Add(scan);
                            result.LayoutItems.Add(scanLayoutInfo);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

    }
}
