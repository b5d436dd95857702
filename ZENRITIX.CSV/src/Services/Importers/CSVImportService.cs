/*
 * Imports CSV grids of numbers as scans. Each file is parsed into a row-major float array, checked
 * against the configured value range, rescaled to 0–100, and split into segments of at most 8192
 * rows. For each segment it adds a scan with tags, a scan layer and a layout entry through the
 * data controllers, and appends them to the import result. It then writes a float texture and
 * three successively generated mips through one MipRenderer shared by every file in the batch.
 * Folder imports collect the folder's .csv files and pass them to the same batch path, which
 * publishes a progress event after each file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using ZENRITIX.Core.Events;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.Graphics;
using ZENRITIX.CoreModules.Helpers;
using ZENRITIX.CoreModules.Services;
using ZENRITIX.CoreModules.Services.Importers;
using ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards;
using ZENRITIX.Data;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using SharpDX;
using SharpDX.Toolkit.Graphics;
using Milabex.Core;
using Milabex.WPF.Services;

namespace ZENRITIX.CSV.Services.Importers
{
    public class CSVImportService : BaseImportService
    {
        /// <summary>
        /// The same value is stamped on each scan that ImportFile creates.
        /// </summary>
        public override int DeviceId
        {
            get
            {
                return 9999;
            }
        }

        public override bool AllowManualTiling
        {
            get
            {
                return true;
            }
        }

        public override bool AllowFolders
        {
            get
            {
                return true;
            }
        }

        public override string ToString()
        {
            return "CSV (*.csv)";
        }

        public override string FileFilter
        {
            get
            {
                return "CSV Data files (*.csv)|*.csv";
            }
        }

        public override string DeviceDescription
        {
            get
            {
                return "Comma Separated Value (CSV) files";
            }
        }

        /// <summary>
        /// Only files directly inside the folder that match *.csv are collected; subfolders are not
        /// searched, and the files go to ImportFiles in the order Directory.GetFiles returns them.
        /// </summary>
        public override void ImportFolder(Inspection inspection, Layout layout, ImportOptions options, ICustomImportOptions customOptions, string folder, ImportResult result)
        {
            WriteProgressMessage(string.Format("Importing file from folder '{0}'", folder));

            string[] files = Directory.GetFiles(folder, "*.csv");
            ImportFiles(inspection, layout, options, customOptions, files, result);
        }

        /// <summary>
        /// One MipRenderer and its graphics device serve every file and are disposed once the whole
        /// batch ends. After each file returns, including one whose errors ImportFile caught and
        /// reported, progress (index+1)/count is published: 0.25, 0.5, 0.75 and 1.0 for four files.
        /// </summary>
        public override void ImportFiles(Inspection inspection, Layout layout, ImportOptions options, ICustomImportOptions customOptions, string[] filePaths, ImportResult result)
        {
            using (var mipRenderer = new MipRenderer())
            {
                int fileIndex = 0;
                foreach (var filePath in filePaths)
                {
                    ImportFile(inspection, layout, options, customOptions, filePath, mipRenderer, result);

                    // Send updated import progress event
                    double progress = (double)(fileIndex + 1) / (double)filePaths.Length;
                    var publisher = ServiceManager.GetService<IEventAggregator>().GetEvent<ImportProgressEvent>();
                    publisher.Publish(new ProgressEventArgs(progress));
                    fileIndex++;
                }
            }
        }

        /// <summary>
        /// The custom options must be a CSVConfigurationViewModel. The cast sits outside the try
        /// block, so any other type throws to the caller instead of being reported as a progress
        /// message.
        /// </summary>
        private void ImportFile(Inspection inspection, Layout layout, ImportOptions importOptions, ICustomImportOptions customOptions, string filePath, MipRenderer mipRenderer, ImportResult result)
        {
            CSVConfigurationViewModel csvOptions = (CSVConfigurationViewModel)customOptions;

            WriteProgressMessage(string.Format("Importing file '{0}'", filePath));

            WriteProgressMessage("!!");

            // Import data
            try
            {
                int dataWidth, dataHeight;
                float[] sourceData = ParseCSVData(filePath, csvOptions, out dataWidth, out dataHeight);
                
                // Normalisation runs once over the whole file before segmenting, so every segment
                // shares the same 0–100 scale.
                float[] data = NormaliseData(sourceData, csvOptions);
                
                // Declared outside the controller scopes but reassigned for every segment.
                Scan scan = null;
                ScanLayer layer = null;
                ScanLayoutInfo layoutInfo = null;

                // The three controllers live for the whole file and are disposed together after
                // the last segment or when an exception leaves the block.
                using (TagController tagController = new TagController())
                using (ScanController scanController = new ScanController())
                using (LayoutController layoutController = new LayoutController())
                {
                    FileInfo fileInfo = new FileInfo(filePath);

                    // Rounds up to whole segments: 20000 rows gives 20000/8192 = 2 with remainder
                    // 3616, so 3 segments.
                    int segmentCount = dataHeight/8192;
                    if(dataHeight % 8192 > 0) segmentCount++;

                    for(int i = 0; i < segmentCount; i++)
                    {
                        // Each segment starts dataWidth*8192 values further into the row-major
                        // array. The last segment takes whatever remains, so with 20000 rows its
                        // height is 3616.
                        int scanDataStartIndex = i*(dataWidth*8192);
                        int scanDataCount = Math.Min(Math.Min(data.Length - scanDataStartIndex, dataWidth*8192), dataWidth*8192);
                        int scanDataHeight = scanDataCount/dataWidth;

                        // Only the exact name "mm" selects metric units; any other name is treated
                        // as imperial.
                        MeasurementUnit units = csvOptions.MeasurementUnitName == "mm" ? MeasurementUnit.Metric : MeasurementUnit.Imperial;

                        // Create scan
                        scan = new Scan()
                        {
                            FileId = Guid.NewGuid(),
                            InspectionId = inspection.Id,
                            Name = string.Format("{0} ({1})", GetNameFromPath(filePath), i + 1),
                            SourceType = "CSCAN",
                            LastWriteTime = fileInfo.LastWriteTime,
                            DeviceId = 9999,
                            SegmentCount = segmentCount,
                            SegmentIndex = i,
                            DataWidth = dataWidth,
                            DataHeight = scanDataHeight,
                            Width = units.ToMMFromSmallUnit(dataWidth*csvOptions.HorizSampleSize),
                            Height = units.ToMMFromSmallUnit(scanDataHeight*csvOptions.VertSampleSize)
                        };
                        // The name is the name taken from the path plus a one-based segment
                        // number. Width and Height are the sample counts times the sample sizes,
                        // converted to millimetres.
                        scanController.AddScan(scan);

                        WriteProgressMessage(string.Format("Importing \"{0}\"", scan.Name));

                        
                       
                        // 'Source Type' always takes NewLayerName, whatever
                        // ImportIntoExistingLayer is set to; 'Notes' starts out empty.
                        tagController.AddTag(scan, "Source Type", csvOptions.NewLayerName, TagGroup.General, TagDataType.String, true);
                        tagController.AddTag(scan, "Source Filename", Path.GetFileName(filePath), TagGroup.General, TagDataType.String, true);
                        tagController.AddTag(scan, "Notes", "", TagGroup.General, TagDataType.String, false);

                        result.ImportedScans.Add(scan);

                        // Create layer
                        layer = new ScanLayer()
                        {
                            ScanId = scan.Id,
                            ScanFileId = scan.FileId,
                            GateName = csvOptions.ImportIntoExistingLayer ? csvOptions.SelectedScanLayer.GateName : csvOptions.NewLayerName,
                            GateType = (int)MeasurementDataType.CSV_CScan,
                            LayerNumber = 1
                        };
                        // Each segment gets its own layer, numbered 1. With
                        // ImportIntoExistingLayer set, the gate name is copied from
                        // SelectedScanLayer, so that property must be set in that case.
                        scanController.AddScanLayer(layer);
                        result.ScanLayers.Add(layer);

                        WriteProgressMessage(string.Format("Creating layer \"{0}\"", layer.GateName));

                        layoutInfo = new ScanLayoutInfo()
                        {
                            ScanId = scan.Id,
                            GroupId = 0,
                            LayoutId = layout.Id,
                            FileId = scan.FileId,
                            Rotation = 0,
                            ScaleX = units.ToMMFromSmallUnit(dataWidth*csvOptions.HorizSampleSize),
                            ScaleY = units.ToMMFromSmallUnit(scanDataHeight*csvOptions.VertSampleSize),
                            SizeX = dataWidth,
                            SizeY = scanDataHeight,
                            SourceType = scan.SourceType,
                            Direction = scan.ScanDirection,
                            ScanLastWriteTime = scan.LastWriteTime,
                            SegmentIndex = scan.SegmentIndex,
                            SegmentCount = scan.SegmentCount
                        };
                        // Scale repeats the scan's physical size and Size its sample grid. Scan is
                        // attached only after the controller call, on the entry that is placed in
                        // the result.
                        layoutController.AddScanLayoutInfo(layoutInfo);
                        layoutInfo.Scan = scan;
                        result.LayoutItems.Add(layoutInfo);
                        

                        // Level 0 is a single-mip R32 float texture holding exactly this segment's
                        // values, copied out of the normalised array. It is written before any mip
                        // is generated.
                        Texture2DBase texture = Texture2D.New(mipRenderer.GraphicsDevice, dataWidth, scanDataHeight, PixelFormat.R32.Float, TextureFlags.ShaderResource, 1, SharpDX.Direct3D11.ResourceUsage.Default);
                        float[] scanData = new float[dataWidth * scanDataHeight];
                        Array.Copy(data, scanDataStartIndex, scanData, 0, scanDataCount);
                        texture.SetData<float>(scanData);
                        WriteRenderTargetToFile(mipRenderer.GraphicsDevice, scan, layer, 0, texture);

                        // Create a set of mips
                        for (int j = 0; j < 3; j++)
                        {
                            // Each pass builds the next mip from the current texture, disposes the
                            // source, writes the mip as level j+1 and carries on from it, which
                            // gives levels 1 to 3. The last mip is disposed after the loop.
                            var mip = mipRenderer.GenerateDataMip(texture, 0);
                            texture.Dispose();
                            WriteRenderTargetToFile(mipRenderer.GraphicsDevice, scan, layer, j + 1, mip);
                            texture = mip;
                        }

                        texture.Dispose();
                    }

                }
            }
            catch (Exception ex)
            {
                // Any failure, including the parser's range, column and format errors, ends this
                // file's import. Segments already processed keep their scans, layers and layout
                // items in the result, and later segments are never created.
                WriteProgressMessage(ex.Message, ProgressMessageType.Error);
                WriteProgressMessage("!!");
                return;
            }

            

        }

        /// <summary>
        /// Rescales each value linearly to a percentage of the configured range: with min 10 and
        /// max 60, 35 becomes 50 and 60 becomes 100. Parsed values were range-checked, so they land
        /// in 0–100.
        /// </summary>
        public float[] NormaliseData(float[] sourceData, CSVConfigurationViewModel csvOptions)
        {
            float[] normalisedData = new float[sourceData.Length];
            var dataRange = csvOptions.DataRangeMax - csvOptions.DataRangeMin;

               for(int i = 0; i < sourceData.Length; i++)
               {
                   normalisedData[i] = (float)(((sourceData[i] - csvOptions.DataRangeMin) / dataRange) * 100);
               }
            return normalisedData;
        }

        /// <summary>
        /// Trims whitespace first, then every leading and trailing character in quoteCharacter; for
        /// example, ' "12.5" ' becomes 12.5.
        /// </summary>
        private string StripQuotes(string source, string quoteCharacter)
        {
            source = source.Trim();
            source = source.Trim(quoteCharacter.ToCharArray());
            return source;
        }


        /// <summary>
        /// Reads the file twice. CountRows gives the total line count, from which header and footer
        /// rows are subtracted. Header rows are then skipped and exactly that many rows are parsed,
        /// so footer rows are never read. Values go into a rows × columns row-major array sized
        /// from the first row.
        /// </summary>
        public float[] ParseCSVData(string filePath, CSVConfigurationViewModel csvOptions, out int dataWidth, out int dataHeight)
        {
            using (var sr = new StreamReader(filePath))
            {
                //Count the number of rows
                int readCount = CountRows(sr) - csvOptions.HeaderRowsToSkip - csvOptions.FooterRowsToSkip;
                // For example, 105 lines with 3 header rows and 2 footer rows leaves 100 rows; a
                // result of zero or fewer fails the import.
                if (readCount < 1) throw new Exception("Invalid number of rows");

                //Skip the first 
                SkipRows(sr, csvOptions.HeaderRowsToSkip);
                
                int row = 0;
                int columns = 0;
                float[] data = null;
                // Only the first character of the separator string is used to split rows.
                char delim = csvOptions.SelectedSeparator.Separator[0];

                while(row < readCount && !sr.EndOfStream)
                {
                    //Read this line
                    var line = sr.ReadLine();                                        
                    var lineData = line.Split(new char[] { delim });

                   if (lineData.Length == 0) throw new Exception(string.Format("No data in row {0}", row + 1));

                   //Are we allowed to this many columns?
                   int allowableColumns = lineData.Length - csvOptions.ColumnsToSkip - csvOptions.ColumnsToDiscard;
                   // Skipped columns come off the left and discarded columns off the right: 10
                   // fields with 2 skipped and 1 discarded read indices 2 to 8 as 7 columns.
                   if (allowableColumns < 1) throw new Exception("Invalid number of columns");

                   // Both the raw field count and the kept column count are capped at 8192.
                   if(lineData.Length > 8192 || allowableColumns > 8192)
                   {
                       throw new Exception(string.Format("CSV data exceeds maximum size ({0}x{0})", 8192));
                   }

                   // The first data row fixes the column count and allocates the array. Every
                   // later row must give the same count after skipping and discarding.
                   if(row == 0)
                   {
                       //First row sets the columns 
                       data = new float[readCount * allowableColumns];
                       columns = allowableColumns;
                   }
                   else if(allowableColumns != columns)
                   {
                       throw new Exception(string.Format("Invalid column count in row {0}", row + 1));
                   }

                   //Data range check
                    for (int col = csvOptions.ColumnsToSkip; col < csvOptions.ColumnsToSkip + columns; col++)
                    {
                        int index = col - csvOptions.ColumnsToSkip;

                        // Whitespace-only cells are not parsed and leave their slot at 0.
                        if (!string.IsNullOrWhiteSpace(lineData[col]))
                        {
                            double value = 0;
                            string valStr = lineData[col];
                            if(csvOptions.QuotedValues)
                            {
                                valStr = StripQuotes(valStr, csvOptions.QuoteCharacter);
                            }

                            // double.TryParse without a format provider uses the current culture,
                            // so the decimal separator follows the system settings.
                            if (double.TryParse(valStr, out value))
                            {
                                if (value < csvOptions.DataRangeMin || value > csvOptions.DataRangeMax)
                                {
                                    throw new Exception(string.Format("Out of range data in row {0} column {1}", row + 1, index + 1));
                                }
                                else
                                {
                                    // Flipping mirrors each row: with 4 columns, index 0 lands in
                                    // slot 3 and index 3 in slot 0.
                                    if(csvOptions.FlipHorizontal)
                                    {
                                        data[row * columns + (columns - (index + 1))] = (float)value;
                                    }
                                    else
                                    {
                                        data[row * columns + index] = (float)value;
                                    }
                                    
                                }
                            }
                            else
                            {
                                throw new Exception(string.Format("Unable to parse data in row {0} column {1}", row + 1, index + 1));
                            }
                            
                        }
                    }
                    
                    row++;
                    
                }

                // The height is the expected row count even if the stream ended early; in that
                // case the rows that were not read stay 0.
                dataWidth = columns;
                dataHeight = readCount;
                return data;
            }
        }

        /// <summary>
        /// Reads and drops lines. Past the end of the stream ReadLine returns null, so extra skips
        /// read nothing more.
        /// </summary>
        private void SkipRows(StreamReader sr, int rowsToSkip)
        {
            for(int i = 0; i < rowsToSkip; i++)
            {
                sr.ReadLine();
            }
        }

               
        /// <summary>
        /// Counts every line in the file, headers and footers included. It then rewinds both the
        /// stream and the reader's buffer so the next read starts at the top.
        /// </summary>
        internal static int CountRows(StreamReader sr)
        {
            sr.BaseStream.Seek(0, SeekOrigin.Begin);

            int count = 0;
            while (!sr.EndOfStream)
            {
                sr.ReadLine();
                count++;
            }
            sr.BaseStream.Seek(0, SeekOrigin.Begin);
            sr.DiscardBufferedData();
            // After rewinding, a U+FEFF byte-order mark is consumed if the reader returns it, so
            // it does not become part of the first field.
            if (sr.Peek() == 0xFEFF) sr.Read();
            return count;
        }

        #region Properties
        /// <summary>
        /// Supplies the wizard page: a CSVConfigurationView bound to a new
        /// CSVConfigurationViewModel, the type ImportFile casts its custom options to.
        /// </summary>
        public override UserControl GetConfigurationStage(ImportDataWizardDialogViewModel importDataWizardDialogViewModel)
        {
            CSVConfigurationView view = new CSVConfigurationView();
            view.DataContext = new CSVConfigurationViewModel(importDataWizardDialogViewModel);
            return view;
        }

        /// <summary>
        /// Adds one default 'Material Thickness' view to the layout, which combines layers by
        /// minimum blending, and returns it in a one-item list.
        /// </summary>
        public override List<View> CreateDefaultViews(Layout layout, List<ScanGroup> scanGroups)
        {
            var views = new List<View>();

            using (var controller = new LayoutController())
            {
                var defaultMaterialThicknessView = new View()
                {
                    Name = "Material Thickness",
                    LayoutId = layout.Id,
                    CompositionMode = (int)BlendMode.Minimum,
                    MeasurementTypeUnits = (int)MeasurementDataTypeUnits.mm_in,
                };
                controller.AddView(defaultMaterialThicknessView);

                views.Add(defaultMaterialThicknessView);
            }

            return views;
        }
        #endregion Properties

    }
}
