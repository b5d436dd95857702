/*
 * Imports paired XPS and CSV scan files into inspection scans. For each XPS file, ImportFile reads
 * the XPS header and parses the CSV file with the same name for header values, gate names and
 * per-sample gate readings. It then splits the samples into texture-sized segments and stores each
 * one as its own Scan, with tags, one layer per active gate and a chain of mip textures written
 * through the shared MipRenderer. GetGateData supplies each segment's slice of samples as float
 * bytes. ImportAScanData copies the raw A-scan waveform from the XPS file into a header file and a
 * data file under a new id. Init must supply the MipRenderer before any import, because every
 * layer texture is created on its graphics device.
 */
using ZENRITIX.CoreModules.Services;
using ZENRITIX.CoreModules.Services.Importers;
using ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using Milabex.IO.SLP;
using Milabex.WPF.Services;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Globalization;
using System.IO;
using System.Windows;
using ZENRITIX.Data.Model;
using ZENRITIX.Core.Services;

namespace ZENRITIX.RScanScorpion.ServicesManager.Importers
{
    public class RScanScorpionImportService_V2 : BaseImportService, ICombinedImporterService
    {
        /// <summary>
        /// Physical width, in millimetres, given to every imported scan, since each segment holds a
        /// single data column.
        /// </summary>
        const double SCANWIDTH = 10; //mm

        /// <summary>
        /// Maximum number of samples per segment; each segment becomes a texture one texel wide and
        /// at most this many rows tall.
        /// </summary>
        const int MAXTEXTURESIZE = 8192;

        #region Private Fields

        /// <summary>
        /// Set only by Init; ImportFile reads its GraphicsDevice for every layer texture, so Init
        /// must run before importing.
        /// </summary>
        private MipRenderer mipRenderer;

        #endregion

        #region Public News

        public override string RequireModule
        {
            get { return "Swift"; }
        }
        #endregion

        /// <summary>
        /// Per-prefix offset state, created on first request by GetImportState and kept for the
        /// life of the service instance.
        /// </summary>
        private Dictionary<string, ImportState> ImportStates = new Dictionary<string, ImportState>();

        NLog.Logger logger = NLog.LogManager.GetLogger("RScanScorpionImportService");

        public RScanScorpionImportService_V2()
        {
        }

        /// <summary>
        /// Returns the state for the prefix, adding one with zero row and column offsets the first
        /// time that prefix is seen, so repeated calls with the same prefix share one object.
        /// </summary>
        private ImportState GetImportState(string filePrefix)
        {
            if (!ImportStates.ContainsKey(filePrefix))
            {
                ImportStates.Add(filePrefix, new ImportState() { FilePrefix = filePrefix, RowOffset = 0, ColumnOffset = 0 });
            }

            return ImportStates[filePrefix];
        }

        private class ImportState
        {
            public string FilePrefix { get; set; }
            public double RowOffset { get; set; }
            public double ColumnOffset { get; set; }
        }

        #region BaseImporterService Members

        /// <summary>
        /// Gets the device id for all imported XPS data.
        /// </summary>
        public override int DeviceId
        {
            // Same value that ImportFile writes directly into DeviceId on each Scan it creates.
            get { return 300; }
        }

        /// <summary>
        /// Returns false to prevent manual tiling
        /// </summary>
        public override bool AllowManualTiling
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Get the importers friendly Name.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "BScan Importer V2 (XPS)";
        }

        /// <summary>
        /// Gets the wildcard filter for selecting Files.
        /// </summary>
        public override string FileFilter
        {
            get
            {
                return "Silvering BScan Data files (*.xps)|*.xps";
            }
        }

        public override void ImportFolder(Data.EF.Inspection inspection, Data.EF.Layout layout, ImportOptions options, ICustomImportOptions customOptions, string folder, ImportResult result)
        {            
            // Only the *.xps files directly in the folder are collected (GetFiles without a search
            // option does not recurse). Each one needs a CSV beside it, which ImportFile reads.
            // Any exception is logged at trace level and thrown again to the caller.
            logger.Trace("ImportFolder({0})", folder);
            try
            {
                // Get all of the XPS files in the selected directory
                string[] files = Directory.GetFiles(folder, "*.xps");
                ImportFiles(inspection, layout, options, customOptions, files, result);
            }
            catch (Exception exc)
            {
                logger.Trace("Error", exc);
                throw exc;
            }
        }

        /// <summary>
        /// Must be called before ImportFile; without it every texture creation in ImportFile fails
        /// on a null renderer.
        /// </summary>
        public void Init(MipRenderer mipRenderer)
        {
            this.mipRenderer = mipRenderer;
        }
        #endregion

        private int CalculateSegmentCount(int sampleCount)
        {
            // Passes MAXTEXTURESIZE as the per-segment limit to the base overload; ImportFile and
            // GetGateData assume that every segment except the last holds exactly that many
            // samples.
            return CalculateSegmentCount(sampleCount, MAXTEXTURESIZE);
        }

        /// <summary>
        /// One CSV data row: the readings of the two gates, still in the file's own units.
        /// </summary>
        struct Sample
        {
            public double Gate1Value;
            public double Gate2Value;
        }

        public List<Scan> ImportFile(Inspection inspection, string filePath, ImportOptions layoutOptions, ICustomImportOptions customOptions, ImportResult result)
        {
            List<Scan> retValue = new List<Scan>();
            string[] values;
            Scan scan=null;
            FileInfo fInfo = new FileInfo(filePath);

            using (TagController tagController = new TagController())
            {
                using (ScanController scanController = new ScanController())
                {
                    //Load the header from the XPS file
                    Milabex.IO.XPS.XPSHeader xpsHeader = Milabex.IO.XPS.XPSHeader.Load(filePath);

                    // The CSV must sit in the same folder with the same base name and a .CSV
                    // extension; the StreamReader below throws if it is missing.
                    string csvPath = Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath) + ".CSV");
                    Dictionary<string, string> csvHeader = new Dictionary<string, string>();

                    //Load the meta data from the associated CSV file
                    //================================================
                    List<Sample> data = new List<Sample>();
                    using (StreamReader file = new StreamReader(csvPath))
                    {
                        // The separator is fixed from the first header line and reused for every
                        // later line, including the gate names and samples.
                        char? csvSeperator = null;
                        string line = "";
                        string[] parts;

                        ///Read the header values "name","value"
                        do
                        {
                            line = file.ReadLine();

                            // The header block ends at the first empty line; every line before it
                            // must be a name/value pair.
                            if (line != "")
                            {
                                if (csvSeperator == null)
                                    csvSeperator = line[18];

                                parts = line.Split(csvSeperator.Value);

                                // Eight fields marks an export file and anything else above two
                                // means the separator is wrong. A line without the separator
                                // yields one part, so parts[1] throws. A repeated name throws from
                                // Dictionary.Add.
                                if (parts.Length == 8)
                                {
                                    throw new Exception("Data appears to be an export file which cannot be imported into ZENRITIX");
                                }
                                else if (parts.Length > 2)
                                {
                                    throw new Exception("CSV file cannot be parsed - delimiter is invalid");
                                }

                                csvHeader.Add(parts[0], parts[1]);
                            }
                        } while (line != "");

                        // Resolution must be present and written in invariant form, e.g. "0.5"
                        // rather than "0,5", or the import stops here.
                        double resolution = double.Parse(csvHeader["Resolution"], CultureInfo.InvariantCulture);

                        //Get the gate names
                        values = file.ReadLine().Split(csvSeperator.Value);

                        //Test if names exist. 
                        if (values.Length > 4)
                        {
                            //Remove the scan as data format is not correct
                            scanController.RemoveScan(scan);

                            throw new Exception("CSV file cannot be parsed - delimiter is invalid");
                        }


                        // Every remaining line is one sample; column 0 is not read, and columns 1
                        // and 2 are parsed in the invariant culture, so a row with fewer than
                        // three fields throws.
                        while (file.EndOfStream == false)
                        {
                            string[] sampleValues = file.ReadLine().Split(csvSeperator.Value);

                            double gate1Value = double.Parse(sampleValues[1], CultureInfo.InvariantCulture);
                            double gate2Value = double.Parse(sampleValues[2], CultureInfo.InvariantCulture);

                            Sample sample = new Sample() { Gate1Value = gate1Value, Gate2Value = gate2Value };
                            data.Add(sample);
                        }
                    }

                    // All samples are held in memory before any scan is created, so a parsing
                    // error above leaves nothing stored for this file.
                    int segmentCount = CalculateSegmentCount(data.Count);
                    for (int s =0;s < segmentCount; s++)
                    {
                        // Each segment becomes a separate Scan that shares the file name and
                        // header tags but gets a fresh FileId and its own SegmentIndex, so a long
                        // file appears as several scans.
                        scan = new Scan()
                        {
                            FileId = Guid.NewGuid(),
                            InspectionId = inspection.Id,
                            Name = GetNameFromPath(filePath),
                            SourceType = "CSCAN",
                            LastWriteTime = fInfo.LastWriteTime,
                            DeviceId = 300,
                            ScanDirection = 0,
                            SegmentCount = segmentCount,
                            SegmentIndex = s
                        };

                        // The scan is added before its layers are built, because each layer reads
                        // scan.Id and scan.FileId.
                        scanController.AddScan(scan);

                        WriteProgressMessage(string.Format("Importing \"{0}\"", scan.Name));


                        tagController.AddTag(scan, "Company", xpsHeader.Company, TagGroup.FileProperties, TagDataType.String);
                        tagController.AddTag(scan, "Client", xpsHeader.Client, TagGroup.FileProperties, TagDataType.String);
                        tagController.AddTag(scan, "Location", xpsHeader.Location, TagGroup.FileProperties, TagDataType.String);
                        tagController.AddTag(scan, "Component", xpsHeader.Component, TagGroup.FileProperties, TagDataType.String);
                        tagController.AddTag(scan, "Operator", xpsHeader.Operator, TagGroup.FileProperties, TagDataType.String);
                        tagController.AddTag(scan, "Test Date", xpsHeader.TestDate, TagGroup.FileProperties, TagDataType.String);
                        tagController.AddTag(scan, "Scanner", xpsHeader.Scanner, TagGroup.FileProperties, TagDataType.String);
                        tagController.AddTag(scan, "Probe", xpsHeader.Probe, TagGroup.FileProperties, TagDataType.String);
                        tagController.AddTag(scan, "Source Type", "Milabex BScan", TagGroup.FileProperties, TagDataType.String);
                        tagController.AddTag(scan, "Source Filename", Path.GetFileName(filePath), TagGroup.FileProperties, TagDataType.String);
                        tagController.AddTag(scan, "Notes", "", TagGroup.FileProperties, TagDataType.String, false);

                        // These CSV header keys must match exactly, including "Velociy" and
                        // "Encoder_Cal"; a missing key throws KeyNotFoundException after this
                        // segment's scan has already been added.
                        tagController.AddTag(scan, "Resolution", csvHeader["Resolution"], TagGroup.FileProperties, TagDataType.Double, false);
                        tagController.AddTag(scan, "Velocity", csvHeader["Velociy"], TagGroup.FileProperties, TagDataType.Double, false);
                        tagController.AddTag(scan, "Gain", csvHeader["Gain"], TagGroup.FileProperties, TagDataType.Double, false);
                        tagController.AddTag(scan, "Delay", csvHeader["Delay"], TagGroup.FileProperties, TagDataType.Double, false);
                        tagController.AddTag(scan, "Encoder Calibration", csvHeader["Encoder_Cal"], TagGroup.FileProperties, TagDataType.Double, false);

                        string units = csvHeader["Units"];

                        scan.Width = SCANWIDTH;

                        Milabex.Core.MeasurementUnit measurementUnit = Milabex.Core.MeasurementUnit.Metric;
                        scan.DataWidth = 1;
                        // Row count for this segment: MAXTEXTURESIZE for all but the last, which
                        // takes the remainder. For example, 20000 samples in 3 segments give 8192,
                        // 8192 and 20000 - 16384 = 3616 rows.
                        if (s == segmentCount - 1)
                        {
                            scan.DataHeight = data.Count -  (MAXTEXTURESIZE * (segmentCount - 1));
                        }
                        else
                        {
                            scan.DataHeight = MAXTEXTURESIZE;
                        }

                        //Calculate the height of the scan
                        double height = scan.DataHeight;

                        // "in" or "inch", in any case, selects Imperial; any other unit text
                        // leaves Metric. GetGateData uses the unit to convert readings to
                        // millimetres.
                        if (units.ToLower() == "in" || units.ToLower() == "inch")
                        {
                            measurementUnit = Milabex.Core.MeasurementUnit.Imperial;
                        }

                        // Height equals the row count, so each sample occupies one unit of height.
                        scan.Height = height;
                        if (xpsHeader.Gate1Active)
                        {
                            // Gate 1 becomes layer 0 and gate 2 becomes layer 1, and a layer is
                            // built only when the XPS header marks that gate active.
                            ScanLayer layer = new ScanLayer() { LayerNumber = 0, GateName = values[1], ScanId = scan.Id, ScanFileId = scan.FileId, GateType = (int)ZENRITIX.Data.MeasurementDataType.Distance };
                            scanController.AddScanLayer(layer);

                            WriteProgressMessage(string.Format("Creating layer \"{0}\"", layer.GateName));

                            // Returns DataHeight four-byte floats, which matches the R32 float
                            // texture of width 1 and height DataHeight created next.
                            byte[] gateData = GetGateData(scan, data, 1, measurementUnit, s, segmentCount);

                            SharpDX.Toolkit.Graphics.Texture2DBase renderTarget = SharpDX.Toolkit.Graphics.Texture2D.New(mipRenderer.GraphicsDevice, 1, (int)scan.DataHeight, SharpDX.Toolkit.Graphics.PixelFormat.R32.Float, SharpDX.Toolkit.Graphics.TextureFlags.ShaderResource);
                            renderTarget.SetData<byte>(gateData, 0, 0);

                            //Save 0 level of MIP
                            WriteRenderTargetToFile(mipRenderer.GraphicsDevice, scan, layer, 0, renderTarget);

                            // Three further levels are written as 1 to 3, each generated from the
                            // previous texture, which is disposed once its successor exists; after
                            // the loop renderTarget holds the last level and is disposed below.
                            for (int m = 0; m < 3; m++)
                            {
                                var mip = mipRenderer.GenerateDataMip(renderTarget, 0);
                                renderTarget.Dispose();

                                WriteRenderTargetToFile(mipRenderer.GraphicsDevice, scan, layer, m + 1, mip);
                                renderTarget = mip;
                            }

                            renderTarget.Dispose();
                        }

                        // Same steps as gate 1 but reading Gate2Value, with layer number 1 and the
                        // gate name from the third column.
                        if (xpsHeader.Gate2Active)
                        {
                            ScanLayer layer = new ScanLayer() { LayerNumber = 1, GateName = values[2], ScanId = scan.Id, ScanFileId = scan.FileId, GateType = (int)ZENRITIX.Data.MeasurementDataType.Distance };
                            scanController.AddScanLayer(layer);

                            WriteProgressMessage(string.Format("Creating layer \"{0}\"", layer.GateName));

                            byte[] gateData = GetGateData(scan, data, 2, measurementUnit, s, segmentCount);

                            SharpDX.Toolkit.Graphics.Texture2DBase renderTarget = SharpDX.Toolkit.Graphics.Texture2D.New(mipRenderer.GraphicsDevice, 1, (int)scan.DataHeight, SharpDX.Toolkit.Graphics.PixelFormat.R32.Float, SharpDX.Toolkit.Graphics.TextureFlags.ShaderResource);
                            renderTarget.SetData<byte>(gateData, 0, 0);

                            //Save 0 level of MIP
                            WriteRenderTargetToFile(mipRenderer.GraphicsDevice, scan, layer, 0, renderTarget);

                            for (int m = 0; m < 3; m++)
                            {
                                var mip = mipRenderer.GenerateDataMip(renderTarget, 0);
                                renderTarget.Dispose();

                                WriteRenderTargetToFile(mipRenderer.GraphicsDevice, scan, layer, m + 1, mip);
                                renderTarget = mip;
                            }

                            renderTarget.Dispose();
                        }

                        // The A-scan waveform is copied again for every segment, and each copy
                        // gets its own id. UpdateScan then saves that id together with the sizes
                        // set above.
                        scan.AScanId = ImportAScanData(scan, xpsHeader, filePath, values[1], values[2]);
                        retValue.Add(scan);
                        scanController.UpdateScan(scan);

                    }
                }
            }

            return retValue;
        }

        /// <summary>
        /// Builds the raw texture bytes for one segment and one gate. It uses the same remainder
        /// rule as ImportFile for the last segment, so the byte count matches scan.DataHeight times
        /// 4.
        /// </summary>
        private byte[] GetGateData(Scan scan, List<Sample> samples, int gate, Milabex.Core.MeasurementUnit measurementUnit, int segmentIndex, int segmentCount)
        {
            int sampleCount;
            if (segmentIndex == segmentCount - 1)
            {
                sampleCount = samples.Count - (MAXTEXTURESIZE * (segmentCount - 1));
            }
            else
            {
                sampleCount = MAXTEXTURESIZE;
            }

            // Segments are laid out back to back, e.g. segment 2 starts at sample 2 * 8192 =
            // 16384.
            int startPosition = MAXTEXTURESIZE * segmentIndex;

            // Each sample is written as a four-byte float, hence the initial capacity.
            MemoryStream memStream = new MemoryStream(sampleCount * 4);
            using (BinaryWriter writer = new BinaryWriter(memStream))
            {
                for (int i = 0; i < sampleCount; i++)
                {
                    Sample sample = samples[startPosition + i];

                    // Any gate number other than 1 reads Gate2Value.
                    if (gate == 1)
                    {
                        // The reading is converted from the file's unit to millimetres and
                        // narrowed to float to suit the R32 float texture format.
                        float val = (float)measurementUnit.ToMMFromSmallUnit(sample.Gate1Value);
                        writer.Write(val);
                    }
                    else
                    {
                        float val = (float)measurementUnit.ToMMFromSmallUnit(sample.Gate2Value);
                        writer.Write(val);
                    }


                }
            }
            // ToArray still returns the written bytes after disposing the writer has closed the
            // stream.
            return memStream.ToArray();
        }

        /// <summary>
        /// Copies the A-scan waveform out of the XPS file into two files named from a new id: a
        /// header at the path from the file manager and the raw bytes at that path plus "_DATA".
        /// Returns the id, which ImportFile stores in scan.AScanId.
        /// </summary>
        private string ImportAScanData(Scan scan, Milabex.IO.XPS.XPSHeader xpsHeader, string sourcePath, string gate1Name, string gate2Name)
        {
            WriteProgressMessage("Importing AScan data");

            IFileManagerService fileManager = ServiceManager.GetService<IFileManagerService>();

            // Generate a new ID that will be shared with the ASCan Data and Datac Files
            string id = Guid.NewGuid().ToString();

            // The same id names both output files; both are created or overwritten.
            string path = fileManager.GetAScanPath(scan.InspectionId, id);

            using (FileStream sourceStream = File.OpenRead(sourcePath))
            {
                using (FileStream outputStream = File.Open(path, FileMode.Create))
                {
                    using (FileStream outputStreamDatac = File.Open(path + "_DATA", FileMode.Create))
                    {
                        using (BinaryReader reader = new BinaryReader(sourceStream))
                        {
                            using (BinaryWriter writer = new BinaryWriter(outputStreamDatac))
                            {
                                // Write the AScanData Heater file
                                Milabex.IO.AScan.AScanDataHeader header = new Milabex.IO.AScan.AScanDataHeader()
                                {
                                    DataPointSize = 8,
                                    DataDimensionCount = 2,
                                    DataDimensionSizes = new Int32[] { 1, xpsHeader.TbLength },
                                    DisplayWindow = xpsHeader.TbLength
                                };

                                // The header describes DataPointSize 8 and two dimensions of 1 by
                                // TbLength, with the display window covering the full TbLength.
                                Milabex.IO.AScan.AScanGateInfo gateInfo;

                                

                                // Gate start and length in the XPS header are percentages of
                                // TbLength. Level is a percentage of 255 measured from the bottom,
                                // so level 40 gives 255 - 102 = 153.
                                if (xpsHeader.Gate1Active)
                                {
                                    // The format string starts at argument index 1, so the alpha
                                    // value is ignored and the colour is always fully opaque.
                                    gateInfo = new Milabex.IO.AScan.AScanGateInfo()
                                    {
                                        Name = gate1Name,
                                        Color = string.Format("#FF{1:X2}{2:X2}{3:X2}", xpsHeader.Gate1Color.A, xpsHeader.Gate1Color.R, xpsHeader.Gate1Color.G, xpsHeader.Gate1Color.B), // Color string of the next gate in the Hex format AARRGGBB
                                        IsActive = xpsHeader.Gate1Active, // is this gate currently active?
                                        GateStartX = (xpsHeader.Gate1Start * xpsHeader.TbLength) / 100, // position of gate starting point
                                        GateStartY = 255 - ((255 * xpsHeader.Gate1Level) / 100), // height of gate starting point
                                        GateEndY = 255 - ((255 * xpsHeader.Gate1Level) / 100),// height of gate end point
                                        Type = xpsHeader.Gate1Option == 0 ? Milabex.IO.AScan.AScanGateType.Threshold : Milabex.IO.AScan.AScanGateType.Peak, // type of gate
                                        IndexOfGateToMeasureFrom = -1,// index of the gate in the Gates array to base distance measurements on
                                        Velocity = xpsHeader.Velocity / 1000.0,
                                        IsTracking = false
                                    };
                                    // End is start plus length, both scaled by TbLength; for
                                    // example start 20 and length 30 with TbLength 500 give 100
                                    // and 100 + 150 = 250.
                                    gateInfo.GateEndX = gateInfo.GateStartX + (((xpsHeader.Gate1Length * xpsHeader.TbLength) / 100)); // position of gate end point
                                    header.Gates.Add(gateInfo);
                                }

                                // Gate order in the list matters: gate 2 measures from index 0,
                                // the first gate added.
                                if (xpsHeader.Gate2Active)
                                {
                                    gateInfo = new Milabex.IO.AScan.AScanGateInfo()
                                    {
                                        Name = gate2Name,
                                        Color = string.Format("#FF{1:X2}{2:X2}{3:X2}", xpsHeader.Gate2Color.A, xpsHeader.Gate2Color.R, xpsHeader.Gate2Color.G, xpsHeader.Gate2Color.B), // Color string of the next gate in the Hex format AARRGGBB
                                        IsActive = xpsHeader.Gate2Active, // is this gate currently active?
                                        GateStartX = (xpsHeader.Gate2Start * xpsHeader.TbLength) / 100, // position of gate starting point
                                        GateStartY = 255 - ((255 * xpsHeader.Gate2Level) / 100), // height of gate starting point
                                        GateEndY = 255 - ((255 * xpsHeader.Gate2Level) / 100), // height of gate end point
                                        Type = xpsHeader.Gate2Option == 0 ? Milabex.IO.AScan.AScanGateType.Threshold : Milabex.IO.AScan.AScanGateType.Peak, // type of gate
                                        IndexOfGateToMeasureFrom = 0, // index of the gate in the Gates array to base distance measurements on
                                        Velocity = xpsHeader.Velocity / 1000.0,
                                        IsTracking = false
                                    };
                                    gateInfo.GateEndX = gateInfo.GateStartX + ((xpsHeader.Gate2Length * xpsHeader.TbLength) / 100); // position of gate end point

                                    header.Gates.Add(gateInfo);
                                }

                                // Unlike gates 1 and 2, the interface gate's end comes directly
                                // from IFGateEnd as a percentage rather than from start plus
                                // length, and its colour is fixed white.
                                if (xpsHeader.IFGateActive)
                                {
                                    gateInfo = new Milabex.IO.AScan.AScanGateInfo()
                                    {
                                        Name = "Interface",
                                        Color = "#FFFFFFFF", // Color string of the next gate in the Hex format AARRGGBB
                                        IsActive = xpsHeader.IFGateActive, // is this gate currently active?
                                        GateStartX = (xpsHeader.IFGateStart * xpsHeader.TbLength) / 100, // position of gate starting point
                                        GateStartY = 255 - ((255 * xpsHeader.IFGateLevel) / 100), // height of gate starting point
                                        GateEndX = (xpsHeader.IFGateEnd * xpsHeader.TbLength) / 100, // position of gate end point
                                        GateEndY = 255 - ((255 * xpsHeader.IFGateLevel) / 100), // height of gate end point
                                        Type = xpsHeader.IFGateOption == 0 ? Milabex.IO.AScan.AScanGateType.Threshold : Milabex.IO.AScan.AScanGateType.Peak, // type of gate
                                        InterfaceTriggerEnabled = xpsHeader.IFaceTriggerActive,
                                        IndexOfGateToMeasureFrom = -1, // index of the gate in the Gates array to base distance measurements on
                                        Velocity = xpsHeader.Velocity / 1000.0
                                    };

                                    header.Gates.Add(gateInfo);
                                }

                                // The header file is fully written before any waveform bytes are
                                // read.
                                Milabex.IO.AScan.AScanDataHeader.Write(header, outputStream);

                                // Extract and write the A-Scan Data
                                sourceStream.Seek(552, SeekOrigin.Begin);
                                char[] bytes = new char[2];
                                // One output byte per point: DataLength traces of TbLength points
                                // each.
                                int dataLength = (xpsHeader.DataLength * xpsHeader.TbLength);

                                

                                for (int i = 0; i < dataLength; i++) 
                                {
                                    // Each point is stored as two hex characters, e.g. "7F"
                                    // becomes 127. A non-hex character throws FormatException, and
                                    // running out of input before dataLength points throws an
                                    // end-of-stream exception.
                                    bytes[0] = reader.ReadChar();
                                    bytes[1] = reader.ReadChar();
                                    byte val = byte.Parse(new string(bytes), NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                                    writer.Write(val);
                                }
                            }
                        }
                    }
                }
            }
            // The caller must keep this id, because it is the only link between the scan and its
            // A-scan files.
            return id;
        }
    }
}
