/*
 * Imports RMS C-scan results. Each .cscan XML file must sit beside .details, .gates and .ut files
 * with the same base name, and may also have a processed A-scan file. ImportFolder collects the
 * files and passes them to ImportFiles. For each file, ImportFiles calls ImportFile, which creates
 * the Scan record, reads the gate list, builds one layer per CScan_Data element and writes each
 * layer as a float texture with three further mip levels. Then, if the option is set,
 * ImportProcessedAScan copies the A-scan data into managed storage with a header, and a layout
 * item is added. ImportFile uses the MipRenderer that ImportFiles creates, so ImportFile depends
 * on ImportFiles having run first.
 */
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.EventManagement;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.Services;
using ZENRITIX.CoreModules.Services.Importers;
using ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using SharpDX;
using SharpDX.Toolkit.Graphics;
using Milabex.Core.IdentityStore;
using Milabex.IO.AScan;
using Milabex.WPF.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace ZENRITIX.RMS.Services.Importers
{
    public class RMSImportService : BaseImportService
    {
        /// <summary>
        /// Created at the start of each ImportFiles call and disposed after the file loop;
        /// ImportFile takes its GraphicsDevice to build layer textures.
        /// </summary>
        MipRenderer mipRenderer;
        private bool importASCAN = true;
        private bool useFilenameAsScanName;

        public override string RequireModule => "RMS";

        public RMSImportService()
        {

        }

        /// <summary>
        /// The same value is stamped on every scan that ImportFile creates, and it is one of the
        /// devices RMSAScanReader reports as supported.
        /// </summary>
        public override int DeviceId => 200;

        /// <summary>
        /// Raises a change notification only when the value actually changes; ImportFiles
        /// overwrites it from the wizard options on every call.
        /// </summary>
        public bool ImportASCAN
        {
            get { return importASCAN; }
            set
            {
                if (importASCAN != value)
                {
                    importASCAN = value;
                    RaisePropertyChanged("ImportASCAN");
                }
            }
        }

        public bool UseFilenameAsScanName
        {
            get { return useFilenameAsScanName; }
            set {
                if (useFilenameAsScanName != value)
                {
                    useFilenameAsScanName = value;
                    RaisePropertyChanged("UseFilenameAsScanName");
                }
            }
        }

        public override string ToString()
        {
            return "Milabex: RMS (*.cscan)";
        }

        public override string FileFilter => "Milabex CSCAN files (*.cscan)|*.cscan";

        public override string DeviceDescription => "Automated ultrasonic C-scan corrosion mapping";

        /// <summary>
        /// Directory.GetFiles searches only the top level of the folder, so .cscan files in
        /// subfolders are not imported.
        /// </summary>
        public override void ImportFolder(Inspection inspection, Layout layout, ImportOptions options, ICustomImportOptions customOptions, string folder, ImportResult result)
        {
            WriteProgressMessage(string.Format("Importing folder {0}", folder));
            string[] scanFiles = Directory.GetFiles(folder, "*.cscan");
            ImportFiles(inspection, layout, options, customOptions, scanFiles, result);
        }

        public override void ImportFiles(Inspection inspection, Layout layout, ImportOptions importOptions, ICustomImportOptions customOptions, string[] filePaths, ImportResult result)
        {
            try
            {
                // Expects customOptions to be the RMS configuration view model. Any other type
                // gives null from the cast, and the outer catch then reports the failure and
                // rethrows.
                UseFilenameAsScanName = (customOptions as RMSConfigurationViewModel).UseFilenameAsScanName;
                ImportASCAN = (customOptions as RMSConfigurationViewModel).ImportAScan;

                mipRenderer = new MipRenderer();
                int progressCounter = 0;

                var files = GetSortedFiles(filePaths, importOptions);

                using (LayoutController lc = new LayoutController())
                {
                    foreach (var file in files)
                    {
                        var progress = (progressCounter * 100) / filePaths.Length;

                        // Each file has its own try block: a failing file is reported by name and
                        // message, and the loop moves on to the next file.
                        try
                        {
                            List<AScanGateInfo> gateInfos = null;
                            Scan scan = ImportFile(inspection, file.FullName, importOptions, customOptions, out gateInfos);
                            result.ImportedScans.Add(scan);

                            // This runs after ImportFile, so the scan's DataWidth and SampleRate,
                            // which the A-scan header needs, are already set. UpdateScan then
                            // stores the new AScanId.
                            if (ImportASCAN)
                            {
                                using (ScanController sc = new ScanController())
                                {
                                    ImportProcessedAScan(scan, file.FullName, gateInfos);
                                    sc.UpdateScan(scan);
                                }
                            }

                            ScanLayoutInfo layoutItem = null;
                            // ScaleX and ScaleY take the scan's physical size, while SizeX and
                            // SizeY take its sample counts along each axis.
                            layoutItem = new ScanLayoutInfo()
                            {
                                ScanId = scan.Id,
                                FileId = scan.FileId,
                                LayoutId = layout.Id,
                                Rotation = 0,
                                ScaleX = scan.Width,
                                ScaleY = scan.Height,
                                SizeX = scan.DataWidth,
                                SizeY = scan.DataHeight,
                                SourceType = scan.SourceType,
                                Direction = scan.ScanDirection,
                                ScanLastWriteTime = file.LastWriteTime
                            };
                            lc.AddScanLayoutInfo(layoutItem);
                            layoutItem.Scan = scan;
                            result.LayoutItems.Add(layoutItem);
                        }
                        catch(Exception err)
                        {
                            WriteProgressMessage(string.Format("Unable to import {0}", file.Name), ProgressMessageType.Error);
                            WriteProgressMessage(err.Message, ProgressMessageType.Error);
                            WriteProgressMessage("!!");
                        }

                        progressCounter++;
                    }


                }

                mipRenderer.Dispose();
                WriteProgressMessage("Import completed");
                WriteProgressMessage("!!");
            }
            catch (Exception err)
            {
                WriteProgressMessage("Import failed", ProgressMessageType.Error);
                WriteProgressMessage(err.Message, ProgressMessageType.Error);
                WriteProgressMessage("!!");
                throw err;
            }
        }

        /// <summary>
        /// Looks for "&lt;name&gt;.Ascan.Processed" beside the .cscan file. It writes a generated
        /// header to a new path from the file manager and the raw samples to that path plus
        /// "_DATA", which is the pair that RMSAScanReader.OpenAScanFile opens. If the source file
        /// is missing, only messages are written and the scan keeps no AScanId. Other errors are
        /// reported and rethrown, and the per-file catch in ImportFiles then handles them.
        /// </summary>
        private void ImportProcessedAScan(Scan scan, string filePath, List<AScanGateInfo> gateInfos)
        {
            WriteProgressMessage("Importing AScan data");
            WriteProgressMessage("!!");

            try
            {
                string ascanPath = Path.Combine(Path.GetDirectoryName(filePath), string.Format("{0}.Ascan.Processed", Path.GetFileNameWithoutExtension(filePath)));

                IFileManagerService fms = ServiceManager.GetService<IFileManagerService>();

                // A new GUID names the stored A-scan, so importing the same file again creates a
                // separate copy.
                string ascanId = Guid.NewGuid().ToString();
                string destPath = fms.GetAScanPath(scan.InspectionId, ascanId);

                if (File.Exists(ascanPath))
                {
                    using (var sourceStream = File.OpenRead(ascanPath))
                    using (var headerStream = File.Open(destPath, FileMode.Create))
                    using (var dataStream = File.Open(destPath + "_DATA", FileMode.Create))
                    {

                        // Read ASCAN operating window size from 8th byte
                        var fileStart = new byte[12];
                        sourceStream.Read(fileStart, 0, 12);
                        // Bytes 8–11 are read as an Int32 in the machine's byte order. That value
                        // becomes both the samples-per-trace dimension and the display window.
                        Int32 lastReflection = BitConverter.ToInt32(fileStart, 8);

                        AScanDataHeader header = new AScanDataHeader();
                        header.DataPointSize = 8;
                        header.DataDimensionCount = 2;
                        // The first dimension is the scan's sample count along X, which is the
                        // width RMSAScanReader uses for its row stride.
                        header.DataDimensionSizes = new int[] { (int)scan.DataWidth, lastReflection };
                        header.DisplayWindow = lastReflection;
                        header.SampleRate = scan.SampleRate;

                        header.Gates.AddRange(gateInfos);

                        AScanDataHeader.Write(header, headerStream);

                        // sourceStream is positioned just past the 12 bytes already read when it
                        // is handed over for copying.
                        CopyWithProgress(sourceStream, dataStream);

                        // Set only after the header and data files have both been written inside
                        // this block.
                        scan.AScanId = ascanId;
                    }
                }
                else
                {
                    WriteProgressMessage("Processed ASCAN file not found", ProgressMessageType.Error);
                    WriteProgressMessage("RMS Versions < V3.3 do not create the required files", ProgressMessageType.Error);
                    WriteProgressMessage("Reprocess the scan in RMS > V3.3", ProgressMessageType.Error);
                    WriteProgressMessage("");
                    WriteProgressMessage("!!");
                }
            }
            catch(Exception err)
            {
                WriteProgressMessage(err.Message, ProgressMessageType.Error);
                throw err;
            }
        }

        /// <summary>
        /// Loads the .cscan XML and its three sibling files, and throws if any sibling is missing.
        /// The Scan is added before parsing, so its Id exists for the tags and layers created after
        /// it. Gates are read into gateInfos, the UT settings fill the sampling fields, and each
        /// CScan_Data layer is turned into a ScanLayer with four texture levels. Fields from the
        /// details file are set last, after the final UpdateScan in this method, so they change
        /// only the returned object.
        /// </summary>
        public Scan ImportFile(Inspection inspection, string filePath, ImportOptions layoutOptions, ICustomImportOptions customOptions, out List<AScanGateInfo> gateInfos)
        {
            try
            {
                var document = XDocument.Load(filePath);

                XDocument details = null;
                XDocument gates = null;
                XDocument ut = null;

                string fileName = Path.GetFileNameWithoutExtension(filePath);
                string fileFolder = Path.GetDirectoryName(filePath);

                string detailsFile = Path.Combine(fileFolder, fileName + ".details");
                string gatesFile = Path.Combine(fileFolder, fileName + ".gates");
                string utFile = Path.Combine(fileFolder, fileName + ".ut");

                WriteProgressMessage(string.Format("Importing \"{0}\"", Path.GetFileNameWithoutExtension(filePath)));

                if (File.Exists(detailsFile))
                    details = XDocument.Load(detailsFile);
                else
                    throw new Exception("Missing Details file.");

                if (File.Exists(gatesFile))
                    gates = XDocument.Load(gatesFile);
                else
                    throw new Exception("Missing Gates file.");

                if (File.Exists(utFile))
                    ut = XDocument.Load(utFile);
                else
                    throw new Exception("Missing UT file.");

                Scan scan = null;
                FileInfo fi = new FileInfo(filePath);

                using (TagController tc = new TagController())
                using (ScanController sc = new ScanController())
                {
                    scan = new Scan()
                    {
                        FileId = Guid.NewGuid(),
                        InspectionId = inspection.Id,
                        Name = this.GetNameFromPath(filePath),
                        SourceType = "CSCAN",
                        LastWriteTime = fi.LastWriteTime,
                        DeviceId = 200
                    };
                    sc.AddScan(scan);

                    tc.AddTag(scan, "Source Type", "RMS", Data.Model.TagGroup.Scan, Data.Model.TagDataType.String, true);
                    tc.AddTag(scan, "Notes", "", Data.Model.TagGroup.Scan, Data.Model.TagDataType.LongString, false);

                    WriteProgressMessage("Processing Gates file");
                    gateInfos = new List<AScanGateInfo>();
                    // Each Gate element must contain at least two Vector2 descendants; the first
                    // gives the gate start and the second the gate end.
                    foreach (var gate in gates.Descendants("Gate"))
                    {
                        var vectors = gate.Descendants("Vector2").ToList();

                        var gateInfo = new AScanGateInfo()
                        {
                            GateStartX = GetValueOrDefault<double>(vectors[0], "X"),
                            GateStartY = GetValueOrDefault<double>(vectors[0], "Y"),
                            GateEndX = GetValueOrDefault<double>(vectors[1], "X"),
                            GateEndY = GetValueOrDefault<double>(vectors[1], "Y"),
                            Type = GetGateTypeFromString(GetValueOrDefault<string>(gate, "GateType")),
                            IsTracking = GetBoolFromYesNo(GetValueOrDefault<string>(gate, "isTrackingGate")),
                            Name = GetValueOrDefault<string>(gate, "Name"),
                            IndexOfGateToMeasureFrom = GetValueOrDefault<int>(gate, "IndexofGateToMeasureFrom"),
                            IndexOfGateToSubtract = GetValueOrDefault<int>(gate, "IndexofGateToSubtract"),
                            IndexOfGateToAdd = GetValueOrDefault<int>(gate, "IndexofGateToAdd"),
                            IndexOfGateToCompareMax = GetValueOrDefault<int>(gate, "IndexOfGateToCompareMax"),
                            IndexOfGateToCompareMin = GetValueOrDefault<int>(gate, "IndexOfGateToCompareMin"),
                            MathOperation = GetMathOperationFromString(GetValueOrDefault<string>(gate, "MathOperation")),
                            MathOperationOffset = GetValueOrDefault<double>(gate, "MathOperationOffset"),
                            FlankOffset = GetValueOrDefault<double>(gate, "FlankOffset"),
                            FlankToSelect = GetValueOrDefault<int>(gate, "FlankToSelect"),
                            DynamicPeakSelection = GetValueOrDefault<double>(gate, "DynamicPeakSelection"),
                            Velocity = GetValueOrDefault<double>(gate, "Velocity"),
                            Color = GetColorFromInt(GetValueOrDefault<int>(gate, "ColourARGB")),
                            IsActive = GetBoolFromString(GetValueOrDefault<string>(gate, "UseGate")),
                            FlankFloatingInitPercentHeight = GetValueOrDefault<double>(gate, "Flank_Floating_Init_Percent_Height"),
                            FlankFloatingGateOn = GetBoolFromString(GetValueOrDefault<string>(gate, "Flank_FloatingGateOn")),
                            FlankFloatingGateLevel = GetValueOrDefault<double>(gate, "Flank_FloatingGateLevel"),
                            FlankFloatingLimit = GetValueOrDefault<double>(gate, "Flank_Floating_Limit"),
                            MeasureIndex = GetValueOrDefault<double>(gate, "MeasureIndex"),
                            PreviousGateValue = GetValueOrDefault<double>(gate, "PreviousGateValue"),
                            PreviousGateIndex = GetValueOrDefault<double>(gate, "PreviousGateIndex"),
                            Width = GetValueOrDefault<double>(gate, "Width"),
                            OffsetForPeak = GetValueOrDefault<double>(gate, "OffsetForPeak"),
                        };

                        gateInfos.Add(gateInfo);
                    }

                    WriteProgressMessage("Processing UT file");
                    // If several AScan_Settings elements exist, each one overwrites the previous,
                    // so the last one wins.
                    foreach (var aScanSettings in ut.Descendants("AScan_Settings_To_save").Descendants("AScan_Settings"))
                    {
                        scan.SampleRate = GetValueOrDefault<int>(aScanSettings, "SamplingRate");
                        scan.BufferSize = GetValueOrDefault<int>(aScanSettings, "BufferSize");
                        scan.HighPassFilterCutoff = GetValueOrDefault<double>(aScanSettings, "HPF");
                        scan.LowPassFilterCutoff = GetValueOrDefault<double>(aScanSettings, "LPF");
                    }

                    WriteProgressMessage("Processing CScan file");
                    var layerCounter = 0;
                    foreach (var layer in document.Descendants("CScan_Data"))
                    {
                        var scanWidth = GetValueOrDefault<double>(layer, "Scan_Width");
                        var scanHeight = GetValueOrDefault<double>(layer, "Scan_Height");
                        var saveEveryY = GetValueOrDefault<double>(layer, "Scan_SaveEveryPosition");
                        var scanIncrement = GetValueOrDefault<double>(layer, "Scan_Verical_Increment");

                        var gateIndex = layerCounter;

                        var scanDirection = GetValueOrDefault<int>(layer, "DirectionOfScan");

                        var colourRangeIn_mm = GetValueOrDefault<int>(layer, "ColorRangeIn_mm");
                        var scanHead = GetValueOrDefault<int>(layer, "ScanHead");

                        var interval = GetValueOrDefault<double>(layer, "Scan_SaveEveryPosition");
                        // Sample counts are the physical size divided by the step, rounded down.
                        // For example, a width of 500 with interval 2 gives 250 columns, and a
                        // height of 300 with increment 1.5 gives 200 rows.
                        var dataWidth = (int)Math.Floor(scanWidth / interval);
                        var dataHeight = (int)Math.Floor(scanHeight / scanIncrement);
                        var direction = GetValueOrDefault<int>(layer, "DirectionOfScan");
                        var data = Convert.FromBase64String(layer.Descendants("Scan_data").Single().Value);

                        // These scan fields are overwritten by every layer, so after the loop they
                        // hold the values of the last layer.
                        scan.Width = scanWidth;
                        scan.Height = scanHeight;
                        scan.ScanDirection = direction;
                        scan.DataWidth = dataWidth;
                        scan.DataHeight = dataHeight;

                        // When the file gives no physical size, the sample counts are used as the
                        // size.
                        if (scan.Width == 0 && scan.Height == 0)
                        {
                            scan.Width = dataWidth;
                            scan.Height = dataHeight;
                        }

                        // Layer k uses gate k+1, so there must be more gates than layers. With 3
                        // gates, layers 0 and 1 map to gates 1 and 2, and a layer 2 would throw
                        // here.
                        if (gateIndex + 1 >= gateInfos.Count)
                            throw new Exception("RMS data needs to be re-analysed");

                        var gateInfo = gateInfos[gateIndex + 1];

                        // The layer name joins this gate's name with the name of the gate it
                        // measures from. IndexOfGateToMeasureFrom must therefore be a valid index
                        // into gateInfos.
                        var gateName = gateInfo.Name + " - " + gateInfos[gateInfo.IndexOfGateToMeasureFrom].Name;

                        ScanLayer scanLayer = new ScanLayer()
                        {
                            LayerNumber = gateIndex,
                            GateName = gateName,
                            ScanId = scan.Id,
                            ScanFileId = scan.FileId
                        };

                        WriteProgressMessage(string.Format("Creating layer \"{0}\"", gateName));

                        // A gate type of None matches no case, so the layer keeps its default
                        // GateType.
                        switch (gateInfo.Type)
                        {
                            case AScanGateType.Amplitude:
                                scanLayer.GateType = (int)Data.MeasurementDataType.RMS_Amplitude;
                                break;
                            case AScanGateType.Fixed:
                                scanLayer.GateType = (int)Data.MeasurementDataType.Fixed;
                                break;
                            case AScanGateType.Peak:
                                scanLayer.GateType = (int)Data.MeasurementDataType.Peak;
                                break;
                            case AScanGateType.Flank:
                                scanLayer.GateType = (int)Data.MeasurementDataType.Flank;
                                break;
                        }

                        sc.AddScanLayer(scanLayer);

                        // R32 Float is 4 bytes per texel, so the decoded Base64 bytes are read as
                        // dataWidth × dataHeight 32-bit floats. For 250 × 200 samples, that means
                        // 200000 bytes.
                        Texture2DBase texture = RenderTarget2D.New(mipRenderer.GraphicsDevice, dataWidth, dataHeight, PixelFormat.R32.Float);
                        texture.SetData(data);

                        // Write texture to our asset library
                        WriteRenderTargetToFile(mipRenderer.GraphicsDevice, scan, scanLayer, 0, texture);

                        // Writes levels 1 to 3, each made from the level before it. The previous
                        // texture is disposed as soon as its successor exists, and the last level
                        // is disposed after the loop.
                        for (var i = 0; i < 3; i++)
                        {
                            var mipMap = mipRenderer.GenerateDataMip(texture, 0);
                            texture.Dispose();

                            // Create next mip map level
                            WriteRenderTargetToFile(mipRenderer.GraphicsDevice, scan, scanLayer, i + 1, mipMap);
                            texture = mipMap;
                        }

                        texture.Dispose();
                        layerCounter++;

                        sc.UpdateScan(scan);
                    }

                    WriteProgressMessage("Processing Details file");
                    scan.User = GetValueOrDefault<string>(details.Root, "User");
                    scan.InspectionCompany = GetValueOrDefault<string>(details.Root, "InspectionCompany");
                    scan.Client = GetValueOrDefault<string>(details.Root, "Client");

                    var scanName = GetValueOrDefault<string>(details.Root, "ScanName");
                    // The name from the details file replaces the path-derived name only when it
                    // is non-blank and the file-name option is off.
                    if (!string.IsNullOrWhiteSpace(scanName) && (!UseFilenameAsScanName))
                        scan.Name = scanName;

                    scan.RefX = GetValueOrDefault<double>(details.Root, "Ref_X");
                    scan.RefY = GetValueOrDefault<double>(details.Root, "Ref_Y");

                    scan.StartTime = GetValueOrDefault<DateTime>(details.Root, "StartTime");
                    scan.StopTime = GetValueOrDefault<DateTime>(details.Root, "StopTime");
                }

                return scan;
            }
            catch(Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// Color.FromBgra reads the packed int with alpha in the top byte, then red, green and
        /// blue, and the string repeats that order. For example, 0xFF102030 gives "#FF102030".
        /// </summary>
        private string GetColorFromInt(int rgba)
        {
            Color color = Color.FromBgra(rgba);
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B);
        }

        private bool GetBoolFromYesNo(string yesno)
        {
            // Case-insensitive; any text other than "yes" gives false.
            return yesno.ToLower() == "yes";
        }

        /// <summary>
        /// Null gives false; otherwise only a case-insensitive "true" gives true.
        /// </summary>
        private bool GetBoolFromString(string value)
        {
            if (value == null)
                return false;

            return value.ToLower() == "true";
        }

        /// <summary>
        /// Null or any text other than add or subtract (in any case) maps to None.
        /// </summary>
        private AScanMathOperation GetMathOperationFromString(string mathOperation)
        {
            if (mathOperation == null)
                return AScanMathOperation.None;

            switch (mathOperation.ToLower())
            {
                case "add": return AScanMathOperation.Add;
                case "subtract": return AScanMathOperation.Subtract;
                default:
                    return AScanMathOperation.None;
            }
        }

        /// <summary>
        /// Matches the four known names in any case; every other name maps to None.
        /// </summary>
        private AScanGateType GetGateTypeFromString(string gateType)
        {
            switch (gateType.ToLower())
            {
                case "flank": return AScanGateType.Flank;
                case "peak": return AScanGateType.Peak;
                case "amplitude": return AScanGateType.Amplitude;
                case "fixed": return AScanGateType.Fixed;
                default:
                    return AScanGateType.None;
            }
        }

        /// <summary>
        /// Searches all descendants, not just direct children, so a name that occurs more than once
        /// under parent makes SingleOrDefault throw. A missing or blank element gives default(T):
        /// 0, false, null or DateTime.MinValue. Otherwise Convert.ChangeType parses the text using
        /// the current culture, and text it cannot parse throws.
        /// </summary>
        private T GetValueOrDefault<T>(XElement parent, string name)
        {
            var element = parent.Descendants(name).SingleOrDefault();
            if (element != null && (string.IsNullOrWhiteSpace(element.Value) == false))
            {
                return (T)Convert.ChangeType(element.Value, typeof(T));
            }

            return default(T);
        }

        /// <summary>
        /// The view model built here is the object that ImportFiles later receives as customOptions
        /// and casts back.
        /// </summary>
        public override UserControl GetConfigurationStage(ImportDataWizardDialogViewModel importDataWizardDialogViewModel)
        {
            return new RMSConfigurationView()
            {
                DataContext = new RMSConfigurationViewModel(importDataWizardDialogViewModel)
            };
        }

        /// <summary>
        /// Creates and stores three views for the layout, all using minimum blending. Material
        /// Thickness and Surface use mm/in units, and Amplitude uses percent.
        /// </summary>
        public override List<View> CreateDefaultViews(Layout layout, List<ScanGroup> scanGroups)
        {
            List<View> views = new List<View>();

            using (LayoutController lc = new LayoutController())
            {
                View mtView = new View()
                {
                    Name = "Material Thickness",
                    LayoutId = layout.Id,
                    CompositionMode = (int)CoreModules.Graphics.BlendMode.Minimum,
                    MeasurementTypeUnits = (int)Data.MeasurementDataTypeUnits.mm_in,
                };
                lc.AddView(mtView);
                views.Add(mtView);

                View surfaceView = new View()
                {
                    Name = "Surface",
                    LayoutId = layout.Id,
                    CompositionMode = (int)CoreModules.Graphics.BlendMode.Minimum,
                    MeasurementTypeUnits = (int)Data.MeasurementDataTypeUnits.mm_in,
                };
                lc.AddView(surfaceView);
                views.Add(surfaceView);

                View amplitudeView = new View()
                {
                    Name = "Amplitude",
                    LayoutId = layout.Id,
                    CompositionMode = (int)CoreModules.Graphics.BlendMode.Minimum,
                    MeasurementTypeUnits = (int)Data.MeasurementDataTypeUnits.percent,
                };
                lc.AddView(amplitudeView);
                views.Add(amplitudeView);
            }

            return views;
        }
    }
}
