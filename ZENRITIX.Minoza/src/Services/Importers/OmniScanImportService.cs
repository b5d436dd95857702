/*
 * Imports Omniscan .opd files as C-scans and stores them through the data controllers.
 * GetConfigurationStage has to run before ImportFiles, because it builds the configuration model
 * whose ImportLayers drive the import. For each file, ImportFile reads each configured layer from
 * its gates, can subtract a second gate, and rescales the values. It then writes the result as a
 * float texture plus three mip levels and collects the matching A-scan gate definitions.
 * ImportAScan then writes those gates and the 8-bit A-scan samples to files, and the scan and its
 * layout entry are saved. CreateDefaultViews adds three fixed views to a layout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZENRITIX.Data;
using ZENRITIX.CoreModules.Services;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Controllers;
using Milabex.IO.AScan;
using Milabex.WPF.Services;
using Milabex.IO;
using ZENRITIX.Core.Services;
using Milabex.Core;
using SharpDX.Toolkit.Graphics;
using ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards;
using ZENRITIX.CoreModules.Services.Importers;
using System.Windows.Controls;
using RDTiffDefinition;

namespace ZENRITIX.Minoza.Services.Importers
{
    /// <summary>
    /// Omni Scan import service
    /// 
    /// </summary>
    public class OmniScanImportService : BaseImportService
    {
        /// <summary>
        /// Set only by GetConfigurationStage and read by ImportFile for the list of layers to
        /// build.
        /// </summary>
        private OmniScanConfigurationViewModel omniScanConfigurationViewModel;

        public override string RequireModule
        {
            get { return "Omniscan"; }
        }

        public override string ToString()
        {
            return "Minoza: Omniscan (*.opd)";
        }

        /// <summary>
        /// The same value is stamped on each Scan created in ImportFile.
        /// </summary>
        public override int DeviceId
        {
            // Magic number :-)
            get { return 400; }
        }

        public override string FileFilter
        {
            get { return "Minoza Omniscan files (*.opd)|*.opd"; }
        }

        public override string DeviceDescription
        {
            get { return "Minoza Omniscan range of phased array NDT instruments"; }
        }

        /// <summary>
        /// Top level file import handler
        /// </summary>
        /// <param name="inspection"></param>
        /// <param name="layout"></param>
        /// <param name="importOptions"></param>
        /// <param name="customOptions"></param>
        /// <param name="filePaths"></param>
        /// <param name="result"></param>
        public override void ImportFiles(Inspection inspection, Layout layout, ImportOptions importOptions, ICustomImportOptions customOptions, string[] filePaths, ImportResult result)
        {
            List<Scan> scans = new List<Scan>();

            using (LayoutController layoutController = new LayoutController())
            using (MipRenderer mipRenderer = new MipRenderer())
            {
                var windowManager = ServiceManager.GetService<IWindowManagerService>();
                var fileManager = ServiceManager.GetService<IFileManagerService>();

                // Import all the files
                List<FileInfo> files = GetSortedFiles(filePaths, importOptions);
                var fileCount = 0;
                // Each file is imported on its own. A failed file returns null and is skipped, so
                // the remaining files are still imported.
                foreach (var omniScanA5FilePath in files)
                {
                    fileCount++;

                    List<AScanGateInfo> gateInfos;

                    var scan = ImportFile(inspection, layout, mipRenderer, omniScanA5FilePath.FullName, importOptions, customOptions, out gateInfos, result);

                    if (scan != null)
                        scans.Add(scan);
                }
            }
        }

        /// <summary>
        /// Convert the gate options based on conversion spreadsheet to a1 type format
        /// </summary>
        /// <param name="ascanGate"></param>
        /// <param name="dataGroup"></param>
        private void ConvertGateOptions(AScanGateInfo ascanGate, OmniScanDataGroupType dataGroup)
        {
            // Maps a data group onto the A-scan gate style with tracking turned off. CscanPeak
            // becomes peak amplitude, CscanTimeOfFlight becomes peak time of flight, and
            // CscanCrossing becomes flank-to-peak. Any other group leaves Type as it was.
            ascanGate.IsTracking = false;
            switch (dataGroup)
            {
                case OmniScanDataGroupType.CscanPeak:
                    ascanGate.Type = AScanGateType.PeakAmplitude;
                    break;
                case OmniScanDataGroupType.CscanTimeOfFlight:
                    ascanGate.Type = AScanGateType.PeakTof;
                    break;
                case OmniScanDataGroupType.CscanCrossing:
                    ascanGate.Type = AScanGateType.FlankToPeak;
                    ascanGate.FlankToSelect = 1;
                    break;
            }
        }

        /// <summary>
        /// Import a single file and apply layers over the top of each other, its different to usual layer selection in AScan world
        /// Only makes sense here
        /// </summary>
        /// <param name="inspection"></param>
        /// <param name="layout"></param>
        /// <param name="mipRenderer"></param>
        /// <param name="filePath"></param>
        /// <param name="layoutOptions"></param>
        /// <param name="customOptions"></param>
        /// <param name="gateInfos"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        private Scan ImportFile(Inspection inspection, Layout layout, MipRenderer mipRenderer, string filePath, ImportOptions layoutOptions, ICustomImportOptions customOptions, out List<AScanGateInfo> gateInfos, ImportResult result)
        {
            WriteProgressMessage(string.Format("Importing file '{0}'", filePath));
            WriteProgressMessage("!!");
            SetFileProgress(0.0);

            Scan scan = null;
            gateInfos = null;

            FileInfo fileInfo = new FileInfo(filePath);

            using (var tagController = new TagController())
            using (var scanController = new ScanController())
            using (var layoutController = new LayoutController())
            {
                try
                {
                    // open file and extract data
                    using (var file = new RDTiffWrapper(filePath))
                    {
                        // These exceptions are caught at the end of ImportFile, reported as a
                        // failed import, and null is returned.
                        if (file.DataFile.Channels.Count != 1)
                            throw new Exception("Only 1 data channel supported");

                        if (file.DataFile.Channels[1].Beams.Count != 1)
                            throw new Exception("Only 1 beam supported");

                        List<OmniScanGateInfo> primaryGates = file.GetGateInfos();

                        // The scan is added before any layers are built, because each ScanLayer
                        // copies its Id and FileId.
                        scan = new Scan
                                  {
                                      FileId = Guid.NewGuid(),
                                      InspectionId = inspection.Id,
                                      Name = GetNameFromPath(filePath),
                                      SourceType = "CSCAN",
                                      LastWriteTime = fileInfo.LastWriteTime,
                                      DeviceId = 400
                                  };
                        scanController.AddScan(scan);
                        result.ImportedScans.Add(scan);

                        var layerNumber = 1;

                        DataGroup dataGroup = file.GetAScan();
                        // The effective sample rate is the digitizing frequency divided by the
                        // compression. For example, 100e6 / 4 gives 25e6, which ImportAScan writes
                        // as 25 MHz.
                        var dataRate = file.DataFile.Channels[1].DigitizingFrequency;
                        dataRate /= file.DataFile.Channels[1].Compression;

                        gateInfos = new List<AScanGateInfo>();

                        // Add the time gate, normally gate a.. move first, its the only one
                        var primaryGate = primaryGates.FirstOrDefault(p => p.GateType == default(EGateType));
                        if (primaryGate != null)
                        {
                            ConvertGateOptions(primaryGate.AScanGate, OmniScanDataGroupType.CscanCrossing);
                            gateInfos.Add(primaryGate.AScanGate);
                        }

                        foreach (OmniScanImportLayer importLayer in omniScanConfigurationViewModel.ImportLayers)
                        {
                            DataGroup dataGroup2;
                            byte[] gateStatus1 = null;
                            byte[] gateStatus2 = null;

                            // The C-scan values come from Gate1. dataGroup2 supplies the grid size
                            // used further down, and gateStatus1 holds one status byte for each
                            // point.
                            var data = file.GetCScan(importLayer.Gate1, importLayer.DataGroup1, out dataGroup2, out gateStatus1);
                            float[] data2 = null;

                            // The second gate is only read when an operation, a gate and a data
                            // group are all chosen; otherwise data2 stays null.
                            if (importLayer.Operation != OmniScanMathOp.None && importLayer.Gate2 != OmniScanGateType.None && importLayer.DataGroup2 != OmniScanDataGroupType.None)
                            {
                                DataGroup dataGroup3;
                                data2 = file.GetCScan(importLayer.Gate2, importLayer.DataGroup2, out dataGroup3, out gateStatus2);
                            }

                            // Stays at 1 when DataGroup1 is none of the three listed groups.
                            var gateType = 1; //gate_type_unknown

                            switch (importLayer.DataGroup1)
                            {
                                case OmniScanDataGroupType.CscanCrossing:
                                    gateType = 4; //gate_type_boundary_qualified
                                    break;
                                case OmniScanDataGroupType.CscanPeak:
                                    gateType = 13; //gate_type_peak_then_ind_threshold
                                    break;
                                case OmniScanDataGroupType.CscanTimeOfFlight:
                                    gateType = 3; //gate_type_boundary;
                                    break;
                            }

                            // Layer numbers start at zero: the first configured layer gets 0, the
                            // second 1.
                            ScanLayer scanLayer = new ScanLayer
                                                {
                                                    LayerNumber = layerNumber - 1,
                                                    GateName = importLayer.Name,
                                                    GateType = gateType,
                                                    ScanId = scan.Id,
                                                    ScanFileId = scan.FileId
                                                };

                            WriteProgressMessage(string.Format("Creating layer \"{0}\"", scanLayer.GateName));


                            // A Minus with no second data falls back to no operation. This is
                            // written onto the configured layer itself, so later files in the same
                            // import also see None.
                            if (importLayer.Operation == OmniScanMathOp.Minus && data2 == null)
                                importLayer.Operation = OmniScanMathOp.None;

                            switch (importLayer.Operation)
                            {

                                case OmniScanMathOp.None:
                                    {
                                        // The layer's gate enum is matched to the file's gate by
                                        // integer value. If the gate is missing or lies outside
                                        // the A-scan, no A-scan gate is added, but the layer image
                                        // is still built below.
                                        OmniScanGateInfo gateInfo = primaryGates.FirstOrDefault(p => (int)p.GateType == (int)importLayer.Gate1);

                                        if (gateInfo == null || !gateInfo.IsWithinAScan)
                                            break;
                                        AScanGateInfo info = gateInfo.AScanGate.Clone();

                                        ConvertGateOptions(info, importLayer.DataGroup1);

                                        gateInfos.Add(info);
                                    }
                                    break;
                                case OmniScanMathOp.Minus:
                                    {
                                        // The two C-scans must have the same number of points for
                                        // the subtraction.
                                        if (data.Length != data2.Length)
                                            throw new ArgumentException();

                                        // Each point becomes the absolute difference unless either
                                        // gate reports a non-zero status. For example, 12.5 and
                                        // 4.0 with both statuses 0 give 8.5; any non-zero status
                                        // gives 0.
                                        for (int i = 0; i < data.Length; i++)
                                        {
                                            // mask any data with gate error codes
                                            if (gateStatus1[i] != 0 || gateStatus2[i] != 0)
                                            {
                                                data[i] = 0.0f;
                                            }
                                            else
                                            {
                                                data[i] = (float)Math.Abs(data[i] - data2[i]);
                                            }
                                        }

                                        OmniScanGateInfo gateInfo = primaryGates.FirstOrDefault(p => (int)p.GateType == (int)importLayer.Gate1);
                                        OmniScanGateInfo gateInfo2 = primaryGates.FirstOrDefault(p => (int)p.GateType == (int)importLayer.Gate2);

                                        if (gateInfo == null || gateInfo2 == null)
                                            break;

                                        AScanGateInfo info = gateInfo.AScanGate.Clone();
                                        var info2Clone = gateInfo2.AScanGate.Clone();
                                        ConvertGateOptions(info, importLayer.DataGroup1);
                                        ConvertGateOptions(info2Clone, importLayer.DataGroup2);
                                        
                                        // A second gate that is already listed (same Type and
                                        // Name) is reused, so several layers that subtract the
                                        // same gate share one entry. gateIndex is its position in
                                        // gateInfos.
                                        var existingGate = gateInfos.FirstOrDefault(p => p.Type == info2Clone.Type && p.Name == info2Clone.Name);
                                        int gateIndex;
                                        // check we dont have it in here already
                                        
                                        if (existingGate == null)
                                        {
                                            gateInfos.Add(info2Clone);
                                            gateIndex = gateInfos.IndexOf(info2Clone);
                                        }
                                        else
                                        {
                                            gateIndex = gateInfos.IndexOf(existingGate);
                                        }

                                        // When Gate1 lies outside the A-scan, the measuring gate
                                        // is left out, although the second gate may already have
                                        // been added above.
                                        if (!gateInfo.IsWithinAScan)
                                            break;

                                        // Links this gate to the second gate by its position in
                                        // gateInfos. That position stays valid because ImportAScan
                                        // writes the list in the same order. The name reads like
                                        // "A - B".
                                        info.IndexOfGateToMeasureFrom = gateIndex;
                                        info.MeasurementName = string.Format("{0} - {1}", info.Name, info2Clone.Name);

                                        gateInfos.Add(info);
                                        break;
                                    }
                            }

                            // Peak values are capped at 100, after any subtraction; for example,
                            // 130 becomes 100.
                            if (importLayer.DataGroup1 == OmniScanDataGroupType.CscanPeak)
                            {
                                var minCut = 100.0f;
                                for (int i = 0; i < data.Length; i++)
                                {
                                    data[i] = Math.Min(data[i], minCut);
                                }
                            }
                            else if (importLayer.DataGroup1 == OmniScanDataGroupType.CscanCrossing || importLayer.DataGroup1 == OmniScanDataGroupType.CscanTimeOfFlight)
                            {
                                // for TOF crossings - omniscan gives us time in ns, so convert it to positional data before storing:
                                double material_sv = file.DataFile.Channels[1].PartParameters.MaterialSoundVelocity;// in m/s
                                // The velocity is scaled to mm/s and then halved for the
                                // pulse-echo round trip. At 5900 m/s each value is multiplied by
                                // 2.95e6.
                                material_sv *= 1000.0;// convert to mm/s
                                material_sv *= 0.5;
                                for (int i = 0; i < data.Length; i++)
                                {
                                    data[i] = (float)((double)data[i] * material_sv);
                                }
                            }
                           
                            // save the actual scan layer
                            scanController.AddScanLayer(scanLayer);
                            result.ScanLayers.Add(scanLayer);


                            // The grid size comes from the Gate1 read. The scan's size is
                            // overwritten on every layer, so the last layer's values are the ones
                            // saved.
                            int width = dataGroup2.ScanQuantity;
                            int height = dataGroup2.IndexQuantity;

                            scan.DataWidth = width;
                            scan.DataHeight = height;
                            scan.Width = Milabex.Core.MeasurementUnit.Metric.ToMMFromLargeUnit(width * dataGroup2.ScanResolution);
                            scan.Height = Milabex.Core.MeasurementUnit.Metric.ToMMFromLargeUnit(height * dataGroup2.IndexResolution);

                            // One 32-bit float per point, so data must hold width × height values.
                            Texture2DBase customTexture = Texture2D.New(mipRenderer.GraphicsDevice, width, height, SharpDX.Toolkit.Graphics.PixelFormat.R32.Float);

                            customTexture.SetData(data);

                            //ensure the image looks correct.
                            WriteRenderTargetToFile(mipRenderer.GraphicsDevice, scan, scanLayer, 0, customTexture);

                            // only do 2 or 3 levels for C-scans, creating more makes alot of mess
                            int mipLevelCount = 3;
                            // Writes mip levels 1 to 3, each made from the previous texture. The
                            // previous one is disposed once its successor exists, so only the
                            // current level stays alive.
                            for (int mipLevelSize = 0; mipLevelSize < mipLevelCount; mipLevelSize++)
                            {
                                Texture2DBase dataMip = mipRenderer.GenerateDataMip(customTexture);

                                customTexture.Dispose();
                                WriteRenderTargetToFile(mipRenderer.GraphicsDevice, scan, scanLayer, mipLevelSize + 1, dataMip);
                                customTexture = dataMip;
                            }

                            // Disposes the last mip level, which the loop kept as the current
                            // texture.
                            customTexture.Dispose();

                            layerNumber++;
                        }

                        // load ascan data
                        WriteProgressMessage("Importing AScan data");
                        WriteProgressMessage("!!");
                        // Runs after all layers are processed, so gateInfos contains every gate
                        // collected for this file.
                        ImportAScan(scan, dataRate, gateInfos, dataGroup);

                        // Save the tags in the database
                        file.AddTags(scan, tagController);

                        // Save the scan layout
                        ScanLayoutInfo scanLayoutInfo = new ScanLayoutInfo
                                                        {
                                                            LayoutId = layout.Id,
                                                            GroupId = 0,
                                                            ScanId = scan.Id,
                                                            FileId = scan.FileId,
                                                            Rotation = 0.0,
                                                            ScaleX = scan.Width,
                                                            ScaleY = scan.Height,
                                                            SizeX = scan.DataWidth,
                                                            SizeY = scan.DataHeight,
                                                            SourceType = scan.SourceType,
                                                            Direction = scan.ScanDirection,
                                                            ScanLastWriteTime = fileInfo.LastWriteTime
                                                        };
                        // The layout entry copies the scan's final physical size and grid size, as
                        // set during the layer loop.
                        layoutController.AddScanLayoutInfo(scanLayoutInfo);
                        result.LayoutItems.Add(scanLayoutInfo);

                        // Saves the size and AScanId that were set on the scan after it was first
                        // added.
                        scanController.UpdateScan(scan);

                        scanLayoutInfo.Scan = scan;

                        WriteProgressMessage("Imported Successfully");
                        WriteProgressMessage("!!");

                        return scan;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including the channel and beam checks, ends up here and makes
                    // this file return null.
                    WriteProgressMessage(string.Format("Import Failed : {0}", ex.Message));
                    WriteProgressMessage("!!");
                    return null;
                }
            }
        }

        /// <summary>
        /// Writes the gate header to a new GUID-named file and the raw samples to a companion file
        /// with a "_DATA" suffix. The GUID is stored as the scan's AScanId.
        /// </summary>
        private void ImportAScan(Scan scan, double dataRate, List<AScanGateInfo> gateInfos, DataGroup dataGroup)
        {
            var fileManager = ServiceManager.GetService<IFileManagerService>();
            var ascanFileName = System.Guid.NewGuid().ToString();
            var ascanFilePath = fileManager.GetAScanPath(scan.InspectionId, ascanFileName);
            using (var stream = File.Open(ascanFilePath, FileMode.Create))
            using (var dataStream = File.Open(ascanFilePath + "_DATA", FileMode.Create))
            {
                // write header
                AScanDataHeader ascanDataHeader = new AScanDataHeader()
                                                    {
                                                        DataPointSize = 8,
                                                        DataDimensionCount = 2, // d x w
                                                        DataDimensionSizes = new []{dataGroup.IndexQuantity, dataGroup.SampleQuantity,dataGroup.ScanQuantity },
                                                        DisplayWindow = dataGroup.SampleQuantity,
                                                        SampleRateMHz = dataRate / 1.0E6
                                                        
                                                    };
                // The gates are written in list order, which is the order that
                // IndexOfGateToMeasureFrom refers to.
                ascanDataHeader.Gates.AddRange(gateInfos);
                AScanDataHeader.Write(ascanDataHeader, stream);

                scan.AScanId = ascanFileName;
                
                // Reads one A-scan slice per index row. Progress is the fraction of rows done, for
                // example 50 of 200 gives 0.25.
                for (int m = 0; m < dataGroup.IndexQuantity; m++)
                {
                    var progress = (double)m / dataGroup.IndexQuantity;
                    SetFileProgress(progress);

                    // As of version 1.3.0+, ZENRITIX supports 8Bit Ascans, scale data to within 0-255 at import, saves on loading huge files every time, also saves memory overhead
                    var buffer = (float[])dataGroup.DataAccess.ReadDataSlice(EDataSliceType.dsAscan, m);

                    byte[] buffer2 = new byte[buffer.Length];
                    for (int i = 0; i < buffer.Length; i++)
                    {
                        // Values are scaled by 2.55 and clamped to a byte: 100 becomes 255, 40
                        // becomes 102, and negative values become 0.
                        buffer2[i] = (byte)Milabex.Maths.MathUtil.Clamp(buffer[i] * 2.55f, 0, 255);
                    }

                    dataStream.Write(buffer2, 0, buffer2.Length);
                }
                SetFileProgress(1);
            }
        }


        /// <summary>
        /// Override the base method to provide the configuration stage
        /// </summary>
        /// <param name="importDataWizardDialogViewModel"></param>
        /// <returns></returns>
        public override UserControl GetConfigurationStage(ImportDataWizardDialogViewModel importDataWizardDialogViewModel)
        {
            // A new configuration model is created on every call, replacing any layers set up
            // before.
            OmniScanConfigurationView view = new OmniScanConfigurationView();

            omniScanConfigurationViewModel = new OmniScanConfigurationViewModel(importDataWizardDialogViewModel);

            view.DataContext = omniScanConfigurationViewModel;

            return view;
        }
        public override List<View> CreateDefaultViews(Layout layout, List<ScanGroup> scanGroups)
        {
            List<View> views = new List<View>();

            using (var layoutController = new LayoutController())
            {
                // Three views are added in a fixed order, all using the Minimum blend mode.
                // Material Thickness and Surface use mm/in units, and Amplitude uses percent.
                var milslDCView = new View
                {
                    Name = "Material Thickness",
                    LayoutId = layout.Id,
                    CompositionMode = (int)ZENRITIX.CoreModules.Graphics.BlendMode.Minimum,
                    MeasurementTypeUnits = (int)MeasurementDataTypeUnits.mm_in,
                };
                layoutController.AddView(milslDCView);
                views.Add(milslDCView);

                var milslDCSurfaceView = new View
                {
                    Name = "Surface",
                    LayoutId = layout.Id,
                    CompositionMode = (int)ZENRITIX.CoreModules.Graphics.BlendMode.Minimum,
                    MeasurementTypeUnits = (int)MeasurementDataTypeUnits.mm_in,
                };
                layoutController.AddView(milslDCSurfaceView);
                views.Add(milslDCSurfaceView);

                var amplitudeView = new View
                {
                    Name = "Amplitude",
                    LayoutId = layout.Id,
                    CompositionMode = (int)ZENRITIX.CoreModules.Graphics.BlendMode.Minimum,
                    MeasurementTypeUnits = (int)MeasurementDataTypeUnits.percent,
                };
                layoutController.AddView(amplitudeView);
                views.Add(amplitudeView);


            }
            return views;
        }


    }
}
