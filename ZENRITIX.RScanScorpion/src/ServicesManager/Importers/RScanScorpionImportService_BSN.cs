/*
 * Imports a .bsn B-scan file into an inspection as one or more scans with distance layers per
 * gate. ImportFile reads the CSN header, then passes the same reader to ImportAScanData, which
 * turns the hex-text samples that follow into a binary A-scan data file plus a header describing
 * up to three gates. ImportFile then opens that A-scan file, runs peak detection and gate
 * calculation on each row to get one value per active gate per row, and cuts those values into
 * segments of 8192 rows. Each segment becomes a Scan with tags and, per active gate, a
 * one-pixel-wide float texture written out with three further mip levels. Init must supply the
 * MipRenderer before ImportFile runs, because every texture is created on its graphics device.
 */
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.Services;
using ZENRITIX.CoreModules.Services.Importers;
using ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using SharpDX.Toolkit.Graphics;
using Milabex.DSP;
using Milabex.DSP.UT;
using Milabex.IO.AScan;
using Milabex.IO.CSN;
using Milabex.IO.Delphi;
using Milabex.WPF.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace ZENRITIX.RScanScorpion.ServicesManager.Importers
{
    /// <summary>
    /// Importer for .bsn files; it produces scans that are one data column wide, with one layer for
    /// each active gate.
    /// </summary>
    public class RScanScorpionImportService_BSN : BaseImportService, ICombinedImporterService
    {
        #region fields

        /// <summary>
        /// Physical width given to every imported scan, since each scan holds a single data column.
        /// </summary>
        private const double SCANWIDTH = 10;
        private const double SAMPLE_RATE = 50000; //50Mhz

        /// <summary>
        /// Set only through Init; ImportFile needs it for the graphics device and for mip
        /// generation.
        /// </summary>
        private MipRenderer mipRenderer;
        #endregion

        #region headers

        public override string RequireModule
        {
            get { return "Swift"; }
        }

        /// <summary>
        /// Reads the CSN header from the start of the .bsn stream and leaves the reader just past
        /// it, where the hex sample text begins.
        /// </summary>
        private DelphiFileLoader<CsnData> csnLoader = new DelphiFileLoader<CsnData>(true);

        #endregion


        #region Constructors

        public RScanScorpionImportService_BSN()
        {
            
        }
        #endregion

        #region Service Properties
        /// <summary>
        /// Matches the DeviceId that ImportFile stamps on every Scan it creates.
        /// </summary>
        public override int DeviceId
        {
            get { return 300; }
        }

        public override string ToString()
        {
            return "BScan Importer (BSN)";
        }

        public override string FileFilter
        {
            get { return "Silvering BScan Data files (*.bsn)|*.bsn"; }
        }
        #endregion

        /// <summary>
        /// Must be called before ImportFile, which reads mipRenderer.GraphicsDevice without
        /// checking it.
        /// </summary>
        public void Init(MipRenderer mipRenderer)
        {

            this.mipRenderer = mipRenderer;
        }

        /// <summary>
        /// Returns one Scan per 8192-row segment; with a DataLength of 20000 and three segments,
        /// the heights are 8192, 8192 and 3616.
        /// </summary>
        public List<Scan> ImportFile(Inspection inspection, string filePath, ImportOptions layoutOptions, ICustomImportOptions customOptions, ImportResult result)
        {
            List<DataPoint1D<byte>> peaks, valleys;
            var scans = new List<Scan>();
            Scan newscan = null;
            FileInfo bsnFI = new FileInfo(filePath);

            using (var tc = new TagController())
            using (var sc = new ScanController())
            using (FileStream fs = File.OpenRead(filePath))
            using (BinaryReader reader = new BinaryReader(fs))
            {
                #region header
                // The header must be read first, because ImportAScanData goes on reading samples
                // from this reader at the position the header leaves.
                var xpsHeader = csnLoader.Load(reader);

                long fileSize = bsnFI.Length;
                long position = reader.BaseStream.Position;

                #endregion

                var ascanImporter = new RScanScorpionAscanReader();

                // File that we are reading data from (so we can also see the gate values currently)
                string ascnFile = ImportAScanData(inspection.Id, xpsHeader, reader);
                // Resolves the generated name back to the same path ImportAScanData wrote to, so
                // the reader below opens the file that was just created.
                string ascnFilePath = ServiceManager.GetService<IFileManagerService>().GetAScanPath(inspection.Id, ascnFile);

                ascanImporter.OpenAScanFile(ascnFilePath);

                Point aa = new Point(0, 0);
                // A-scans are fetched one column wide, so each row yields a single buffer.
                int il = 1;

                // Check if user has changed bottom of swl (sw data length), this is the real length of the data
                int dataLength = xpsHeader.DataLength;

                //We need to split the scan into multiples if height is too big
                int scanCount = CalculateSegmentCount(xpsHeader.DataLength, 8192);

                // One calculator is reused for every row; it writes its results into the gate
                // objects of the A-scan header.
                GateCalculator calc = new GateCalculator();

                // Now to calculate the gates for the width of the scan
                float[] resultdata1 = new float[dataLength];
                float[] resultdata2 = new float[dataLength];
                // Builds one gate value per row for the whole file before splitting, so each
                // segment can later copy its slice by offset.
                for (int i = 0; i < dataLength; i++)
                {
                    aa = new Point(0, i);
                    var buffer = ascanImporter.GetAscanBuffer(ascnFilePath, aa, il, 0);
                    // Peaks and valleys found here are the input the gate calculation measures
                    // against, together with the 50 MHz sample rate.
                    buffer.PeakDetect(5, false, out peaks, out valleys);
                    calc.CalculateGates(ascanImporter.AScanDataHeader.Gates, buffer, peaks, valleys, SAMPLE_RATE);

                    // CalculatedValue may be null; the product is then null and becomes 0, as does
                    // every row when Gate 1 is inactive.
                    double value1 = xpsHeader.Gate1Active ? ascanImporter.AScanDataHeader.Gates[0].CalculatedValue * 1000 ?? 0 : 0;
                    double? value2 = null;

                    if (xpsHeader.Gate2Active)
                    {
                        // Gates sit in the order ImportAScanData adds them, so Gate 2 is at index
                        // 1 when Gate 1 exists and at index 0 otherwise.
                        value2 = ascanImporter.AScanDataHeader.Gates[xpsHeader.Gate1Active ? 1 : 0].CalculatedValue * 1000 ?? 0;
                    }

                    resultdata1[i] = (float)value1;
                    resultdata2[i] = value2 == null ? 0 : (float)value2;

                }
                // The A-scan file is closed before any scan is saved; the scans only link to it by
                // name through AScanId.
                ascanImporter.Close();


                for (int i = 0; i < scanCount; i++)
                {
                    #region save scan json
                    // Every segment shares the file name, A-scan file and tags; SegmentIndex and
                    // SegmentCount tell the segments apart.
                    newscan = new Scan
                    {
                        FileId = Guid.NewGuid(),
                        InspectionId = inspection.Id,
                        Name = GetNameFromPath(filePath),
                        SourceType = "CSCAN",
                        LastWriteTime = bsnFI.LastWriteTime,
                        DeviceId = 300,
                        ScanDirection = 0,
                        SegmentCount = scanCount,
                        SegmentIndex = i,
                    };

                    // The scan is added before its layers are built, and each layer takes
                    // newscan.Id and FileId from it.
                    sc.AddScan(newscan);



                    // link ascan file
                    newscan.AScanId = ascnFile;

                    // Add tags
                    tc.AddTag(newscan, "Company", xpsHeader.Company);
                    tc.AddTag(newscan, "Client", xpsHeader.Client);
                    tc.AddTag(newscan, "Location", xpsHeader.Location);
                    tc.AddTag(newscan, "Component", xpsHeader.Component);
                    tc.AddTag(newscan, "Operator", xpsHeader.Operator);
                    tc.AddTag(newscan, "Test Date", xpsHeader.TestDate);
                    tc.AddTag(newscan, "Scanner", xpsHeader.Scanner);
                    tc.AddTag(newscan, "Probe", xpsHeader.Probe);
                    tc.AddTag(newscan, "Source Type", "Milabex BScan");
                    tc.AddTag(newscan, "Source Filename", Path.GetFileName(filePath));
                    tc.AddTag(newscan, "Notes", "", TagGroup.General, TagDataType.LongString, false);


                    // Both scans will be rendered in the same orientation (Y scans)
                    newscan.DataWidth = il;
                    newscan.Width = SCANWIDTH;

                    // Split scans that are too big
                    if (scanCount > 0 && scanCount - 1 == i)
                    {
                        // The last segment holds the remainder: with a DataLength of 20000 and
                        // scanCount 3 it gets 20000 - 16384 = 3616 rows; all others get 8192.
                        newscan.DataHeight = xpsHeader.DataLength - (8192 * (scanCount - 1));
                    }
                    else
                    {
                        newscan.DataHeight = 8192;
                    }

                    // Height equals the row count, so one row maps to one unit of height.
                    newscan.Height = newscan.DataHeight;




                    // Sized to this segment's height and reused for both gates, each of which
                    // overwrites it fully before uploading.
                    float[] layerData = new float[(int)newscan.DataHeight];
                    // Row offset of this segment in the result arrays, for example 16384 for
                    // segment index 2.
                    int skipCount = 8192 * i;

                    //All OldScorpion Scans have Gates (It has 2 gate slots hard coded)
                    if (xpsHeader.Gate1Active)
                    {
                        // Layer 0 holds the Gate 1 values as distances.
                        var gate = new ScanLayer
                        {
                            LayerNumber = 0,
                            GateName = "Gate 1",
                            ScanId = newscan.Id,
                            ScanFileId = newscan.FileId,
                            GateType = (int)ZENRITIX.Data.MeasurementDataType.Distance
                        };

                        sc.AddScanLayer(gate);

                        // A 1 x DataHeight single-channel float texture holds one gate value per
                        // row.
                        Texture2DBase texture = Texture2D.New(mipRenderer.GraphicsDevice,
                            (int)1,
                            (int)newscan.DataHeight,
                            SharpDX.Toolkit.Graphics.PixelFormat.R32.Float,
                            TextureFlags.ShaderResource,
                            1,
                            SharpDX.Direct3D11.ResourceUsage.Default);


                        // Copies exactly DataHeight values starting at skipCount, which the last
                        // segment's remainder height keeps inside the array.
                        Array.Copy(resultdata1, skipCount, layerData, 0, (int)newscan.DataHeight);
                        texture.SetData(layerData);


                        // Writes the full-resolution data as mip level 0 of this layer.
                        WriteRenderTargetToFile(mipRenderer.GraphicsDevice, newscan, gate, 0, texture);

                        // Each pass builds the next mip from the current texture, disposes the
                        // current one and writes the new one as level j + 1, giving levels 1 to 3.
                        for (int j = 0; j < 3; j++)
                        {
                            Texture2DBase mipMap = mipRenderer.GenerateDataMip(texture, 0);

                            texture.Dispose();

                            WriteRenderTargetToFile(mipRenderer.GraphicsDevice, newscan, gate, j + 1, mipMap);
                            texture = mipMap;
                        }

                        // Releases the last mip, which the loop leaves undisposed.
                        texture.Dispose();
                    }

                    if (xpsHeader.Gate2Active)
                    {

                        // Layer 1 holds the Gate 2 values, which the A-scan header sets up as
                        // measured from gate index 0 by subtraction.
                        var gate2 = new ScanLayer
                        {
                            LayerNumber = 1,
                            GateName = "Echo to Echo",
                            ScanId = newscan.Id,
                            ScanFileId = newscan.FileId,
                            GateType = (int)ZENRITIX.Data.MeasurementDataType.Distance
                        };


                        sc.AddScanLayer(gate2);

                        Texture2DBase texture = Texture2D.New(mipRenderer.GraphicsDevice,
                            (int)1,
                            (int)newscan.DataHeight,
                            SharpDX.Toolkit.Graphics.PixelFormat.R32.Float,
                            TextureFlags.ShaderResource,
                            1,
                            SharpDX.Direct3D11.ResourceUsage.Default);

                        // Same slice as Gate 1, taken from the Gate 2 results, where rows with no
                        // value already hold 0.
                        Array.Copy(resultdata2, skipCount, layerData, 0, (int)newscan.DataHeight);
                        texture.SetData(layerData);


                        WriteRenderTargetToFile(mipRenderer.GraphicsDevice, newscan, gate2, 0, texture);


                        // Same mip chain as Gate 1: levels 1 to 3, each one disposing its source.
                        for (int j = 0; j < 3; j++)
                        {
                            Texture2DBase mipMap = mipRenderer.GenerateDataMip(texture, 0);

                            texture.Dispose();

                            WriteRenderTargetToFile(mipRenderer.GraphicsDevice, newscan, gate2, j + 1, mipMap);

                            texture = mipMap;
                        }

                        texture.Dispose();

                    }

                    // Saves DataHeight, Width, AScanId and the other values set after AddScan.
                    sc.UpdateScan(newscan);
                    scans.Add(newscan);

                    #endregion
                }
            }

            return scans;
        }

        /// <summary>
        /// Writes an A-scan header file and a companion "_DATA" file under a new GUID name, and
        /// returns that name for ImportFile to resolve and link.
        /// </summary>
        private string ImportAScanData(int inspectionId, CsnData xpsHeader, BinaryReader fileReader)
        {
            // Important:  Do not touch without consulting with team
            // AScan creation for .ascn. we are reading corresponding swd/data (ASCII) file. Reasons: 
            // 1. swd file doesn't have xml support
            // 2. ASCII file reading is way terribly slow
            string ascnFile = Guid.NewGuid().ToString();
            // The data file takes this same path with "_DATA" appended.
            string ascnFilePath = ServiceManager.GetService<IFileManagerService>().GetAScanPath(inspectionId, ascnFile);

            using (FileStream fsAscn = File.Open(ascnFilePath, FileMode.Create))
            using (FileStream fsData = File.Open(ascnFilePath + "_DATA", FileMode.Create))
            using (BinaryWriter writeData = new BinaryWriter(fsData))
            {
                // AScan Header Preparation
                var ascanHeader = new AScanDataHeader
                {
                    DataPointSize = 8,   // 8 bits = 1 byte
                    DataDimensionCount = 2,
                    DataDimensionSizes = new int[] { 1, (int)xpsHeader.TbLength },  // 1 x tb_Length
                    DisplayWindow = (int)xpsHeader.TbLength  // tb_Length
                };

                // Gate 1 in AScan Header. Was like this previously. We only support 2 gates at the moment
                if (xpsHeader.Gate1Active)
                {
                    // The colour string holds FF as alpha, then R, G and B as two hex digits each;
                    // the A argument at index 0 is not placed in it.
                    AScanGateInfo gate1 = new AScanGateInfo
                    {
                        Name = "Gate 1",
                        Color = string.Format("#FF{1:X2}{2:X2}{3:X2}", xpsHeader.Gate1Color.A, xpsHeader.Gate1Color.R, xpsHeader.Gate1Color.G, xpsHeader.Gate1Color.B),
                        IsActive = xpsHeader.Gate1Active,
                        GateStartY = 255 - 255 * xpsHeader.Gate1Level / 100,
                        GateEndY = 255 - 255 * xpsHeader.Gate1Level / 100,
                        Type = xpsHeader.Gate1Option == 0 ? AScanGateType.Level : AScanGateType.Amplitude,
                        IndexOfGateToMeasureFrom = -1,
                        Velocity = (double)xpsHeader.Velocity / 1000,
                        IsTracking = false
                    };
                    double start = xpsHeader.Gate1Start;
                    double length = xpsHeader.TbLength;
                    double width = xpsHeader.Gate1Length;
                    // Start and length are percentages of TbLength: with a start of 20, a length
                    // of 10 and a TbLength of 500, the gate spans samples 100 to 150.
                    gate1.GateStartX = start * length / 100;
                    gate1.GateEndX = gate1.GateStartX + width * length / 100;

                    ascanHeader.Gates.Add(gate1);
                }

                // Gate 2 in AScan Header
                if (xpsHeader.Gate2Active)
                {
                    // Gate 2 measures from the gate at index 0 by subtraction, which gives an
                    // echo-to-echo distance when Gate 1 is present.
                    AScanGateInfo gate2 = new AScanGateInfo
                    {
                        Name = "Gate 2",
                        Color = string.Format("#FF{1:X2}{2:X2}{3:X2}", xpsHeader.Gate2Color.A, xpsHeader.Gate2Color.R, xpsHeader.Gate2Color.G, xpsHeader.Gate2Color.B),
                        IsActive = xpsHeader.Gate2Active,
                        GateStartY = 255 - 255 * xpsHeader.Gate2Level / 100,
                        GateEndY = 255 - 255 * xpsHeader.Gate2Level / 100,
                        Type = xpsHeader.Gate2Option == 0 ? AScanGateType.Level : AScanGateType.Amplitude,
                        IndexOfGateToMeasureFrom = 0,
                        MathOperation = AScanMathOperation.Subtraction,
                        Velocity = (double)xpsHeader.Velocity / 1000,
                        IsTracking = false
                    };
                    double start = xpsHeader.Gate2Start;
                    double length = xpsHeader.TbLength;
                    double width = xpsHeader.Gate2Length;
                    gate2.GateStartX = start * length / 100;
                    gate2.GateEndX = gate2.GateStartX + width * length / 100;

                    ascanHeader.Gates.Add(gate2);
                }



                //IF Gate in AScan Header
                if (xpsHeader.IFGateActive)
                {
                    // Positions are cast to int before scaling, so the division truncates: an
                    // IFGateStart of 25 with a TbLength of 250 gives 6250 / 100 = 62.
                    AScanGateInfo interfaceGate = new AScanGateInfo
                    {
                        Name = "Interface",
                        Color = "#FFFFFFFF",  // White so we can see it
                        IsActive = xpsHeader.IFGateActive,
                        GateStartX = (int)xpsHeader.IFGateStart * (int)xpsHeader.TbLength / 100,
                        GateStartY = 255 - 255 * xpsHeader.IFGateLevel / 100,
                        GateEndX = (int)xpsHeader.IFGateEnd * (int)xpsHeader.TbLength / 100,
                        GateEndY = 255 - 255 * xpsHeader.IFGateLevel / 100,
                        Type = xpsHeader.IFGateOption == 0 ? AScanGateType.Level : AScanGateType.Amplitude,
                        InterfaceTriggerEnabled = xpsHeader.IFaceTriggerActive,
                        IndexOfGateToMeasureFrom = -1,
                        Velocity = (double)xpsHeader.Velocity / 1000
                    };
                    // Added last, so Gate 1 and Gate 2 keep indices 0 and 1 for the lookups in
                    // ImportFile.
                    ascanHeader.Gates.Add(interfaceGate);
                }

                // AScan File

                AScanDataHeader.Write(ascanHeader, fsAscn);


                char[] chars = new char[2];
                // DataLength rows of TbLength samples each, matching the 1 x TbLength dimension
                // size declared in the header.
                int dataSize = xpsHeader.DataLength * xpsHeader.TbLength;
                for (int i = 0; i < dataSize; i++)
                {
                    // Each sample is two hex characters read straight after the header, so the
                    // read order must match the file's layout exactly.
                    chars[0] = fileReader.ReadChar();
                    chars[1] = fileReader.ReadChar();
                    // For example, "7F" becomes 127; any non-hex pair makes byte.Parse throw, and
                    // the import stops.
                    byte value = byte.Parse(new string(chars), System.Globalization.NumberStyles.HexNumber);

                    writeData.Write(value);
                }
            }
            // Only the GUID name is returned; callers rebuild the full path through
            // IFileManagerService.
            return ascnFile;
        }
    }
}
