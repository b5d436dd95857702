using ZENRITIX.CoreModules.Services;
using ZENRITIX.CoreModules.Services.Importers;
using ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards;
using ZENRITIX.Core.Controls;
using ZENRITIX.Core.WPF;
using ZENRITIX.Data;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using NLog;
using SharpDX.Toolkit.Graphics;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace ZENRITIX.MFLi3000.Services.Importers
{
    public class MFLi3000CScanImportService : BaseImportService
    {
        private Logger logger = LogManager.GetLogger("MFLi3000 CSCan Import Service");

        private MipRenderer mipRenderer;

        public override string RequireModule => "Floormap";

        public override int DeviceId => 101;

        public override string DeviceDescription => "MFL tank bottom inspection scanner";

        public override bool AllowFolders => false;

        public override bool AllowMultiple => false;

        public override string ToString()
        {
            return "MFLi3000 Importer";
        }

        public override string FileFilter
        {
            get
            {
                return "Brightwell MFLi3000 Inspection files (*.zip)|*.zip";
            }
        }

        public override void ImportFolder(Inspection inspection, Layout layout, ImportOptions options, ICustomImportOptions customOptions, string folder, ImportResult result)
        {
            logger.Trace("ImportFolder({0})", folder);
            try
            {

                string[] filePaths = Directory.GetFiles(folder, "*.zip");

                ImportFiles(inspection, layout, options, customOptions, filePaths, result);
            }
            catch (Exception e)
            {
                logger.Trace("Error", e);
                throw e;
            }
        }

        public override void ImportFiles(Inspection inspection, Layout layout, ImportOptions importOptions, ICustomImportOptions customOptions, string[] filePaths, ImportResult result)
        {
            logger.Trace("ImportFiles()");
            try
            {
                // Create a single render target that we can use for generating mips in the file importing
                // step.
                mipRenderer = new MipRenderer();

                // Create a list of all the the scans we import so that we can generate the
                // default views using that list for the layout once all the imports have taken place.
                var importedScans = new List<Scan>();

                var progress = 0;
                int successfulCount = 0;

                List<FileInfo> sortedFiles = GetSortedFiles(filePaths, importOptions);

                using (var layoutController = new LayoutController())
                    foreach (FileInfo fileInfo in sortedFiles)
                    {
                        var currentProgress = (progress * 100) / filePaths.Length;
                        try
                        {
                            var scans = ImportFile(inspection, fileInfo.FullName, importOptions);
                            result.ImportedScans.AddRange(scans);

                            double maxHeight = 0;

                            // Now that files have been imported, we need to associate scans to layout via
                            // ScanLayoutInfo objects.
                            foreach (var scan in scans) {

                                ScanLayoutInfo scanLayoutInfo = null;

                                // Keep track of newly imported scans
                                importedScans.Add(scan);

                                scanLayoutInfo = new ScanLayoutInfo(){ScanId = scan.Id,
                                    FileId = scan.FileId,
                                    LayoutId = layout.Id,
                                    Rotation = 0,
                                    ScaleX = scan.Width,
                                    ScaleY = scan.Height,
                                    SizeX = scan.DataWidth,
                                    SizeY = scan.DataHeight,
                                    SourceType = scan.SourceType,
                                    Direction = scan.ScanDirection,
                                    ScanLastWriteTime = fileInfo.LastWriteTime,
                                    SegmentIndex = scan.SegmentIndex,
                                    SegmentCount = scan.SegmentCount
                                };

                                

                                result.LayoutItems.Add(scanLayoutInfo);

                                var scanWidth = scan.Width;
                                

                                layoutController.AddScanLayoutInfo(scanLayoutInfo);

                                // Update the scan layout info with its scan
                                scanLayoutInfo.ScanId = scan.Id;
                                scanLayoutInfo.Scan = scan;
                                maxHeight += scan.Height;

                            }

                            
                            successfulCount++;
                        }
                        catch (Exception ex)
                        {
                            WriteProgressMessage(string.Format("Failed to import {0}: {1}", fileInfo.Name, ex.Message), CoreModules.Events.ProgressMessageType.Error);
                            WriteProgressMessage("!!");
                        }
                        progress++;
                    }
            }
            catch (Exception e)
            {
                logger.Trace("Error", e);
                throw e;
            }
            finally
            {
                mipRenderer?.Dispose();
            }
        }

        private void CopyWithProgress(FileStream source, FileStream dest)
        {
            byte[] buffer = new byte[16 * 1024];
            long bytesRead = 0;
            int read = 0;
            do
            {
                read = source.Read(buffer,0, buffer.Length);
                if (read > 0)
                {
                    dest.Write(buffer, 0, read);
                    bytesRead = bytesRead + read;
                }
            } while (read > 0);

            // Make sure we're done writing to dest
            dest.Flush();
        }

        /// <summary>
        /// Opens a Image from within a Zip file based on the path filepath and gets the height of the image in pixeks.
        /// This is then calcualted in terms of data bytes where 1 data byte = 1 pixel to give the number of segments being calculated at 8192 pixel rows
        /// per segment.
        /// </summary>
        /// <param name="zipArchive">The Zip file that holds the image</param>
        /// <param name="testFilePath">The file path of the image</param>
        /// <returns></returns>
        private int CalculateSegmentCount(ZipArchive zipArchive, string testFilePath)
        {
            using (var entryStream = zipArchive.GetEntry(testFilePath).Open())
            using (System.Drawing.Image testImage = System.Drawing.Image.FromStream(entryStream))
            {
                return (int)Math.Ceiling((testImage.Height / 8192.0));
            }
        }

        /// <summary>
        /// Imports a zip file with PNG layer images for one inspection.
        /// </summary>
        /// <param name="inspection">The inspection the scan should be part of.</param>
        /// <param name="filePath">Absolute path to the CScan zip file.</param>
        /// <param name="layoutOptions">Import options given tot he import wizard.</param>
        /// <returns>List of scans that have been inported.</returns>
        public List<Scan> ImportFile(Inspection inspection, string filePath, ImportOptions layoutOptions)
        {
            var importedScans = new List<Scan>();

            logger.Trace("ImportFile({0})", filePath);
            try
            {
                using (var fileStream = System.IO.File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    ZipArchive zipArchive = new ZipArchive(fileStream);
                    Scan scan = null;
                    
                    //GateType is being used  to provide the Measurement type
                    //GateName is the user visible rendering of the selected Measurement type
                    

                    // Keep track of progress towards 100%
                    var progress = 0;

                    FileInfo fileInfo = new FileInfo(filePath);

                    int scanCount = 0;

                    // Get the scan count up front
                    foreach (var entry in zipArchive.Entries)
                    {
                        if (entry.Name.ToLower().EndsWith(".fsdata"))
                            scanCount++;

                    }



                    var count = 0;

                    using (var tagController = new TagController())
                    using (var scanController = new ScanController())
                        foreach (var entry in zipArchive.Entries)
                        {

                            if (entry.Name.ToLower().EndsWith(".fsdata"))
                            {
                                // Load the scan definitions
                                XDocument scanInfoDoc;
                                using (var entryStream = entry.Open())
                                    scanInfoDoc = XDocument.Load(entryStream);

                                Dictionary<string, GradientData> gradientData = LoadGradientData(scanInfoDoc);


                                string filename = Path.GetFileNameWithoutExtension(entry.Name);

                                // Build the file path for creating scans below.
                                string root = entry.FullName.Substring(0, entry.FullName.Length - entry.Name.Length);

                                int segmentCount = CalculateSegmentCount(zipArchive, root + filename + "-MFL.png");

                                for (int segmentIndex = 0; segmentIndex < segmentCount; segmentIndex++)
                                {
                                    scan = new Scan() { 
                                        FileId = Guid.NewGuid(),
                                        InspectionId = inspection.Id, 
                                        SourceType = "CSCAN", 
                                        LastWriteTime = DateTime.Parse(scanInfoDoc.Root.Element("ScanDate").Value, CultureInfo.GetCultureInfo("en-GB")), 
                                        DeviceId = 101,
                                        SegmentCount = segmentCount,
                                        SegmentIndex = segmentIndex,
                                        ScanDirection = (int)ScanDirection.Inward
                                    };

                                    if (segmentCount == 1)
                                    {
                                        scan.Name = Path.GetFileNameWithoutExtension(entry.Name);
                                    }
                                    else
                                    {
                                        scan.Name = Path.GetFileNameWithoutExtension(entry.Name) + "[" + segmentIndex + "]";
                                    }

                                    scanController.AddScan(scan);

                                    WriteProgressMessage(string.Format("Importing \"{0}\"", scan.Name));

                                    string notesValue = scanInfoDoc.Root.Element("Description").Value;

                                    tagController.AddTag(scan, "Notes", notesValue, TagGroup.System, TagDataType.String, false);
                                    tagController.AddTag(scan, "Source Type", "MFLi3000", TagGroup.System, TagDataType.String, true);
                                    tagController.AddTag(scan, "SegmentIndex", segmentIndex, TagGroup.System, TagDataType.Integer, true);

                                    ImportLayerFromArchive(scanController, scan, segmentCount, segmentIndex, zipArchive, root + filename + "-MFL.png", "MFL", MeasurementDataType.MFL, 0, gradientData["MFL"]);
                                    ImportLayerFromArchive(scanController, scan, segmentCount, segmentIndex, zipArchive, root + filename + "-MFLi.png", "MFLi", MeasurementDataType.MFLi, 1, gradientData["MFLi"]);
                                    ImportLayerFromArchive(scanController, scan, segmentCount, segmentIndex, zipArchive, root + filename + "-STARS.png", "STARS", MeasurementDataType.STARS, 2, gradientData["STARS"]);


                                    importedScans.Add(scan);
                                }

                                
                                count++;
                                // Update progress
                                int currentProgress = (100 / scanCount) * count;
                                
                            }
                        }
                    
                    return importedScans;
                }
            }
            catch (Exception e)
            {
                logger.Trace("Error", e);
                throw e;
            }
        }

        private Texture2D GetCScanTextureFromIndexedBitmap(GraphicsDevice graphicsDevice, MemoryStream memoryStream, int segmentCount, int segmentIndex)
        {
            // Load in the bitmap to find out the size data for the CScan texture.
            BitmapFrame decoder = new PngBitmapDecoder(memoryStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];

            int dataIndex = segmentIndex * (8192 * (int)decoder.Width);

            // Extract raw data from Indexed bitmap into array
            byte[] dataArray = new byte[(int)decoder.Width * (int)decoder.Height];
            decoder.CopyPixels(dataArray, (int)decoder.Width, 0);

            int dataLength;
            int outputHeight;

            // The data may need to be shortened if the segment is smaller than 8192 height.
            if (segmentCount == 1)
            {
                dataLength = dataArray.Length;
                outputHeight = (int)decoder.Height;
            }
            else
                if (dataIndex + (8192 * (int)decoder.Width) > dataArray.Length)
                {
                    dataLength = dataArray.Length % (8192 * (int)decoder.Width);
                    outputHeight = (int)(decoder.Height % 8192);
                }
                else
                {
                    dataLength = 8192 * (int)decoder.Width;
                    outputHeight = 8192;
                }

            // Convert byte values to float, also need to remap 255 color values to 100.
            float[] dataArrayFloats = new float[dataLength];
            for (var i = 0; i < dataLength; i++)

            {
                // Optimise processing and readability by precomputing the float version of the index
                var floatIndex = (dataArray[dataIndex + i]) / 255.0f;
                // Map to color 100
                var colorIndex = floatIndex * 100;
                // Store in data array
                dataArrayFloats[i] = colorIndex;
            }

            // Create a Texture2D out of the values
            Texture2D texture = SharpDX.Toolkit.Graphics.Texture2D.New(graphicsDevice, (int)decoder.Width, outputHeight, SharpDX.Toolkit.Graphics.PixelFormat.R32.Float);

            // Copy the data array into the texture
            texture.SetData(dataArrayFloats);

            return texture;
        }

        /// <summary>
        /// Opens a separate memory stream of image data from th eZip archive and 
        /// utilises a texture to create a layer in a scan at it's 'barebones' level
        /// of scan layer meaning without any colour pallete applied. It also appends
        /// the zipped meta data which house a gradient data for external rendering 
        /// control from the global settings.
        /// </summary>
        /// <param name="scanController"></param>
        /// <param name="scan"></param>
        /// <param name="segmentCount"></param>
        /// <param name="segmentIndex"></param>
        /// <param name="zipArchive"></param>
        /// <param name="path"></param>
        /// <param name="gateName"></param>
        /// <param name="gateType"></param>
        /// <param name="layerNumber"></param>
        /// <param name="gradientData"></param>
        public void ImportLayerFromArchive(ScanController scanController, Scan scan, int segmentCount, int segmentIndex, ZipArchive zipArchive, string path, string gateName, MeasurementDataType gateType, int layerNumber, GradientData gradientData)
        {
            MemoryStream memoryStream = new MemoryStream();

            // Copy the file into memory
            using (var entryStream = zipArchive.GetEntry(path).Open())
                entryStream.CopyTo(memoryStream);

            // Move to start of file
            memoryStream.Seek(0, SeekOrigin.Begin);

            // Convert the indexed bitmap into an array of float data that we can save as a Raw grid file.
            var texture = GetCScanTextureFromIndexedBitmap(mipRenderer.GraphicsDevice, memoryStream, segmentCount, segmentIndex);



            // Upload texture for mip creation.
            Texture2DBase currentData = texture;

            // Create the ScanLayer EF object
            var scanLayer = new ScanLayer
            {
                LayerNumber = layerNumber,
                ScanId = scan.Id,
                ScanFileId = scan.FileId,
                GateName = gateName,
                GateType = (int)gateType
            };

            scanController.AddScanLayer(scanLayer);

            WriteProgressMessage(string.Format("Creating layer \"{0}\"", scanLayer.GateName));

            // Set the gradient data as a data entry
            AttachGradientDataToScanLayer(scanLayer, gradientData);

            // Update the scan size now that we've read in the data.
            scan.Width = (int)(texture.Description.Width * 300 / 64);
            scan.Height = (int)(texture.Description.Height * 2);
            scan.DataWidth = texture.Description.Width;
            scan.DataHeight = texture.Description.Height;

            scanController.UpdateScan(scan);

            WriteTextureToFile(mipRenderer.GraphicsDevice, scan, scanLayer, 0, texture);

            for (int i = 0; i < 3; i++)
            {
                var previousMipLevelData = mipRenderer.GenerateDataMip(currentData);
                WriteRenderTargetToFile(mipRenderer.GraphicsDevice, scan, scanLayer, i + 1, previousMipLevelData);
                currentData = previousMipLevelData;
            }

            texture.Dispose();
        }

        private void AttachGradientDataToScanLayer(ScanLayer scanLayer, GradientData gradientData)
        {
            // Save gradient info as a global setting
            using (var configurationController = new ConfigurationController())
            {
                string gradientSettingKey = string.Format("Scan Gradient Layer {0}", scanLayer.GateName);

                configurationController.SetGlobalSettingValue(gradientSettingKey, scanLayer.ScanId, 102, gradientData.ToXml());
            }
        }

        /// <summary>
        /// Loads a dictionary of gradient data by name based 
        /// on a gradient xml file. Used currently to import 
        /// the gradient shown in scans to be imported into ZENRITIX
        /// so that it contians the same gradient. This data is
        /// loaded into the global settings to keep a track of
        /// user changes to the palette.
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        private Dictionary<string, GradientData> LoadGradientData(XDocument document)
        {
            var gradientElements = from gradientElement
                                   in document.Descendants("Palette")
                                   select new GradientData
                                   {
                                       Name = gradientElement.Attribute("type").Value,
                                       LowerBound = 0,
                                       UpperBound = 100,
                                       Regions = new System.Collections.ObjectModel.ObservableCollection<GradientRegion>(from regionElement
                                                 in gradientElement.Descendants("ColourSettings")
                                                 select new GradientRegion
                                                 {
                                                     StartRatio = double.Parse(regionElement.Element("startRatio").Value, CultureInfo.InvariantCulture),
                                                     EndRatio = double.Parse(regionElement.Element("endRatio").Value, CultureInfo.InvariantCulture),
                                                     StartColor = GetColorFromInt(int.Parse(regionElement.Element("ColourStart").Value, CultureInfo.InvariantCulture)),
                                                     EndColor = GetColorFromInt(int.Parse(regionElement.Element("ColourEnd").Value, CultureInfo.InvariantCulture))
                                                 }
                                                )
                                   };

            Dictionary<string, GradientData> gradientLookup = new Dictionary<string, GradientData>();

            foreach (var gradient in gradientElements)
            {
                gradientLookup.Add(gradient.Name, gradient);
            }

            return gradientLookup;

        }

        private Color GetColorFromInt(int intValue)
        {
            Byte[] bytes = BitConverter.GetBytes(intValue);

            return Color.FromArgb(bytes[3], bytes[2], bytes[1], bytes[0]);
        }

        /// <summary>
        /// A default view is created for each layer, each with the same name
        /// as the layer itself. This method adheres to the BaseImport service.
        /// It's return value is a list of default views to add to the layout.
        /// </summary>
        /// <param name="Layout"> The respective layout to attach the default views.</param>
        /// <param name="scanGroups"> These are groups of scans of eachother with varying types of measurement. Can be dragged and dropped to pair them up to eachother. They are visually combined in the layout window.</param>
        /// <returns></returns>


        public override List<View> CreateDefaultViews(Layout layout, List<ScanGroup> scanGroups)
        {
            List<View> importedViews = new List<View>();

            //Create the measurement views for the registered layout.


            using (LayoutController layoutController = new LayoutController())
            {
                //MFL
                View MFL = new View
                {
                    Name = "MFL",
                    LayoutId = layout.Id,
                    CompositionMode = (int)ZENRITIX.CoreModules.Graphics.BlendMode.Maximum,
                    MeasurementTypeUnits = (int)MeasurementDataTypeUnits.u
                };

                layoutController.AddView(MFL);

                importedViews.Add(MFL);

                //MFLi
                View MFLi = new View
                {
                    Name = "MFLi",
                    LayoutId = layout.Id,
                    CompositionMode = (int)ZENRITIX.CoreModules.Graphics.BlendMode.Maximum,
                    MeasurementTypeUnits = (int)MeasurementDataTypeUnits.u
                };

                layoutController.AddView(MFLi);

                importedViews.Add(MFLi);

                //Stars
                View Stars = new View
                {
                    Name = "Stars",
                    LayoutId = layout.Id,
                    CompositionMode = (int)ZENRITIX.CoreModules.Graphics.BlendMode.Maximum,
                    MeasurementTypeUnits = (int)MeasurementDataTypeUnits.u
                };

                layoutController.AddView(Stars);

                importedViews.Add(Stars);


                foreach (ScanGroup scanGroup in scanGroups)
                {
                    //For each measurement type, create a view layer, with the measurement type and scan id set using the parent scangroup.
                    ViewLayer MFLLayer = new ViewLayer
                    {
                        GateName = "MFL",
                        MeasurementType = (int)MeasurementDataType.MFL,
                        ScanGroupId = scanGroup.Id,
                        ViewId = MFL.Id
                    };

                    layoutController.AddViewLayer(MFLLayer);

                    ViewLayer MFLiLayer = new ViewLayer
                    {
                        GateName = "MFLi",
                        MeasurementType = (int)MeasurementDataType.MFLi,
                        ScanGroupId = scanGroup.Id,
                        ViewId = MFLi.Id
                    };

                    layoutController.AddViewLayer(MFLiLayer);

                    ViewLayer StarsLayer = new ViewLayer
                    {
                        GateName = "STARS",
                        MeasurementType = (int)MeasurementDataType.STARS,
                        ScanGroupId = scanGroup.Id,
                        ViewId = Stars.Id
                    };
                    
                    layoutController.AddViewLayer(StarsLayer);
                }
            }

            return importedViews;
        }

    }
}
