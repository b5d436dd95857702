/*
 * Imports a folder of VS2i floor-scan text files into a Tank model and into the scan store. Import
 * resolves the inspection's scans folder and opens a MipRenderer whose graphics device also backs
 * the ZipWriter. It then reads the .ivs settings file and walks every file in the same folder
 * whose name matches the rectangular or annular pattern. Each rectangular file is read through one
 * StreamReader in strict order: the plate header, then for each track a header and its readings,
 * which are split at gaps into segments. Every segment becomes a Scan with tags and one MFL layer,
 * and its samples are uploaded as a float texture and written out with three further mip levels.
 * The renderer, writer and folder path are fields set by Import, so the other methods depend on
 * Import having set them.
 */
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.Services.Importers;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using SharpDX.Direct3D11;
using SharpDX.Toolkit.Graphics;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace ZENRITIX.Floormap.Services.Importers
{
    public class FMVS2iTankImporter
    {
        /// <summary>
        /// Nominal width of every VS2i track, in the same units as the track header X1/Y1 values;
        /// half of it (125 with integer division) offsets the track from its centre line, and it is
        /// also each Scan's Width.
        /// </summary>
        private const int VS2I_TRACK_WIDTH = 250;
        /// <summary>
        /// Matched against the file name only; group 1 is the row and group 2 the plate number, so
        /// r2p5.fm2 gives row 2, plate 5.
        /// </summary>
        private const string RECTANGULAR_PLATE_REGEX = @"r([0-9]+)p([0-9]+).fm2";
        /// <summary>
        /// Group 1 is the annular plate number, e.g. r3.fma gives 3.
        /// </summary>
        private const string ANNULAR_PLATE_REGEX = @"r([0-9]+).fma";

        /// <summary>
        /// Values of the plate header's Scan pattern tag, compared as exact strings in
        /// SetRectangularPlateData.
        /// </summary>
        private const string SCAN_PATTERN_PARALLEL = "1";
        private const string SCAN_PATTERN_RASTER = "2";

        /// <summary>
        /// Every Scan created by CreateScansForPlate is appended here; Import does not clear it, so
        /// repeated imports on one instance accumulate.
        /// </summary>
        public List<Scan> ImportedScans { get; private set; } = new List<Scan>();
        /// <summary>
        /// Number of byte samples per reading: ParseData reads this many values per line, and it is
        /// both the texture width and the first dimension of each segment's RawData.
        /// </summary>
        private int SEGMENT_DATA_WIDTH = 15;

        private MipRenderer mipRenderer;
        private ZipWriter zipWriter;
        private string dataFolderPath;

        /// <summary>
        /// Returns the tank with its plates and tracks; scans, tags, layers and mip files are
        /// written to storage as a side effect while it runs.
        /// </summary>
        public MilaBex.FileFormats.FMTank.Tank Import(Layout targetLayout, string filePath)
        {
            // Must be set before any plate is loaded, since WriteTextureToFile builds every mip
            // file path from it.
            dataFolderPath = Milabex.WPF.Services.ServiceManager.GetService<IFileManagerService>().GetScansPath(targetLayout.InspectionId);

            var tank = new MilaBex.FileFormats.FMTank.Tank();
            tank.Plates = new List<MilaBex.FileFormats.FMTank.Plate>();

            // All loading happens inside this block because mip generation and texture readback
            // need the renderer's graphics device, which is released when the block ends.
            using (mipRenderer = new MipRenderer())
            {
                zipWriter = new ZipWriter(mipRenderer.GraphicsDevice);

                LoadIVS(filePath);

                // Plate files are looked for in the folder that holds the .ivs file.
                string folderPath = Path.GetDirectoryName(filePath);
                LoadRectangularPlates(tank, targetLayout, folderPath);
                LoadAnnularPlates(tank, targetLayout, folderPath);
            }

            return tank;
        }

        // IVS Files contain the data collector setting.
        // This maybe needed later, but for now, ignore.
        // One thing, it does contain the location of the annular plate file, but
        // the .fma file for the annular plate has that base path coded in to it (and its not in VS2i format)
        private Dictionary<string, string> LoadIVS(string path)
        {
            var tags = new Dictionary<string, string>();

            using (StreamReader sr = new StreamReader(path))
            {
                while (!sr.EndOfStream)
                {
                    var line = sr.ReadLine().Trim();
                    // Section headers and lines without '=' are skipped; a line with several '='
                    // keeps only the text between the first and second, and a repeated key keeps
                    // its last value.
                    if (line.StartsWith("[") || !line.Contains("=")) continue;

                    var kvPair = line.Split('=');
                    tags[kvPair[0].Trim()] = kvPair[1].Trim();
                }
            }

            return tags;
        }

        private void LoadRectangularPlates(MilaBex.FileFormats.FMTank.Tank tank, Layout targetLayout, string folderPath)
        {
            // Every file in the folder is tested, and plates are added to the tank in the order
            // the file system returns them.
            string[] matches = Directory.GetFiles(folderPath);
            foreach (string match in matches)
            {
                Match m = Regex.Match(Path.GetFileName(match), RECTANGULAR_PLATE_REGEX);
                if (m.Success)
                {
                    int rowNum = Int32.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
                    int plateNum = Int32.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
                    LoadRectangularPlate(tank, targetLayout, match, rowNum, plateNum);
                }
            }
        }

        private void LoadRectangularPlate(MilaBex.FileFormats.FMTank.Tank tank, Layout targetLayout, string filePath, int rowNum, int plateNum)
        {
            MilaBex.FileFormats.FMTank.RectangularPlate plate = new MilaBex.FileFormats.FMTank.RectangularPlate();
            plate.Tracks = new List<MilaBex.FileFormats.FMTank.Track>();

            // This reader is shared by the helpers below, and each consumes lines up to its own
            // marker, so the calls must stay in this order: plate header, then for each track its
            // header followed by its readings.
            using (StreamReader sr = new StreamReader(filePath))
            {
                Dictionary<string, string> plateHeaderTags = LoadPlateHeaderTags(sr);
                int longitudinalTracks = Int32.Parse(plateHeaderTags["Tracks"], CultureInfo.InvariantCulture);
                int transverseTracks = Int32.Parse(plateHeaderTags["Transverse Tracks"], CultureInfo.InvariantCulture);
                // Both kinds of track are read as one run of track blocks, so the two counts
                // together give how many blocks follow.
                int trackCount = longitudinalTracks + transverseTracks;

                SetRectangularPlateData(plate, plateHeaderTags, rowNum, plateNum);
                for (int i = 0; i < trackCount; i++)
                {
                    Dictionary<string, string> trackHeaderTags = LoadTrackHeaderTags(sr);
                    MilaBex.FileFormats.FMTank.Track track = new MilaBex.FileFormats.FMTank.Track();

                    int x1 = Int32.Parse(trackHeaderTags["X1"], CultureInfo.InvariantCulture);
                    int y1 = Int32.Parse(trackHeaderTags["Y1"], CultureInfo.InvariantCulture);

                    bool transverse = Boolean.Parse(trackHeaderTags["Transverse"]);
                    bool fromDatum = Boolean.Parse(trackHeaderTags["FromDatum"]);
                    track.Width = VS2I_TRACK_WIDTH;

                    // A longitudinal track runs along X, so its start is X1; a transverse track
                    // runs along Y and starts at Y1.
                    int trackStart = 0;
                    if (transverse == false) trackStart = x1;
                    else trackStart = y1;

                    int trackLength = 0;
                    // trackLength comes back as the offset of the last reading, not a row count;
                    // the plate size Width is passed whatever the track direction.
                    List<MilaBex.FileFormats.FMTank.TrackDataSet> trackData = LoadTrackData(sr, (int)plate.size.Width, trackStart, fromDatum, out trackLength);

                    if (transverse == false)
                    {
                        // X1,Y1 lies on the track's centre line, so the strip edge sits half a
                        // width away; e.g. X1=100, Y1=500 and a last offset of 1100 give Position
                        // (100,375) and End (1100,375).
                        track.Position = new PointF(x1, y1 - track.Width / 2);
                        track.End = new PointF(x1 + (trackLength - trackStart), y1 - track.Width / 2);
                    }
                    else
                    {
                        // For a transverse track the half width is added on X instead, and the end
                        // advances along Y by the same last-offset minus start distance.
                        track.Position = new PointF(x1 + track.Width / 2, y1);
                        track.End = new PointF(x1 + track.Width / 2, y1 + (trackLength - trackStart));
                    }

                    track.Segments = trackData;
                    plate.Tracks.Add(track);
                }
            }

            // Scans are created only after the whole file has been read and the reader closed.
            CreateScansForPlate(plate, targetLayout);
            tank.Plates.Add(plate);
        }

        private void CreateScansForPlate(MilaBex.FileFormats.FMTank.Plate plate, Layout targetLayout)
        {
            using (TagController tagController = new TagController())
            {
                using (ScanController scanController = new ScanController())
                {
                    // Track and segment counters start at 1 and only feed the scan names, e.g.
                    // Row:2 Plate:5 Track:1 Seg:3.
                    int ti = 1;
                    foreach (var track in plate.Tracks)
                    {
                        int si = 1;
                        foreach (var segment in track.Segments)
                        {
                            int dataWidth = 0;
                            int dataHeight = 0;
                            // Flattens the segment first, because RawData is cleared at the end of
                            // this iteration.
                            var textureData = GetTextureData(segment, out dataWidth, out dataHeight);

                            // Width is the fixed track width while Height is the number of
                            // readings, so Height equals DataHeight.
                            Scan scan = new Scan()
                            {
                                FileId = Guid.NewGuid(),
                                InspectionId = targetLayout.InspectionId,
                                SourceType = "CSCAN",
                                Name = GetPlateName(plate, ti, si),
                                LastWriteTime = DateTime.Now,
                                DeviceId = 3,
                                DataWidth = dataWidth,
                                DataHeight = dataHeight,
                                Width = VS2I_TRACK_WIDTH,
                                Height = dataHeight
                            };

                            // The segment and the layer read scan.Id only after this call.
                            scanController.AddScan(scan);

                            Milabex.WPF.Services.ServiceManager.GetService<IEventAggregator>()
                                .GetEvent<ProgressMessageEvent>()
                                .Publish(new ProgressMessageEventArgs(String.Format("Importing \"{0}\"", scan.Name), ProgressMessageType.Information));

                            ImportedScans.Add(scan);

                            tagController.AddTag(scan, "Source Type", "FloormapVS2i", Data.Model.TagGroup.System, Data.Model.TagDataType.String, true);
                            tagController.AddTag(scan, "Notes", "", Data.Model.TagGroup.System, Data.Model.TagDataType.String, false);

                            // Links the tank's segment back to its stored scan through both the
                            // file id and the scan id.
                            segment.FileId = scan.FileId;
                            segment.ScanId = scan.Id;
                            ScanLayer scanLayer = new ScanLayer()
                            {
                                LayerNumber = 1,
                                GateName = "FloormapVS2i MFL",
                                ScanId = scan.Id,
                                ScanFileId = scan.FileId,
                                GateType = (int)ZENRITIX.Data.MeasurementDataType.MFL
                            };

                            scanController.AddScanLayer(scanLayer);

                            // Writes four files for this layer: level 0 and three reduced levels.
                            GenerateMipTextures(textureData, scan, scanLayer, dataWidth, dataHeight);

                            // Clears the segment's sample arrays once they have been written out,
                            // so the segments in the returned tank no longer carry RawData.
                            segment.RawData = null;
                            segment.filterSandbox = null;

                            ++si;
                        }
                        ++ti;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the byte matrix into a row-major float array with X fastest, so element [x, y]
        /// lands at y*15 + x; e.g. [3, 2] goes to index 33.
        /// </summary>
        private float[] GetTextureData(MilaBex.FileFormats.FMTank.TrackDataSet segment, out int outWidth, out int outHeight)
        {
            int segmentWidth = SEGMENT_DATA_WIDTH;
            int segmentHeight = segment.RawData.GetLength(1);

            float[] textureData = new float[segmentWidth * segmentHeight];
            int index = 0;
            for (int y = 0; y < segmentHeight; y++)
            {
                for (int x = 0; x < segmentWidth; x++)
                {
                    textureData[index] = segment.RawData[x, y];
                    index++;
                }
            }

            outWidth = segmentWidth;
            outHeight = segmentHeight;
            return textureData;

        }

        private void WriteTextureToFile(Scan scan, ScanLayer scanLayer, int mipLevel, Texture2DBase texture)
        {
            // One file per scan, gate and level, e.g. {FileId}_FloormapVS2i MFL_2.zenritix inside
            // the scans folder.
            string mipFilePath = String.Format("{0}\\{1}_{2}_{3}.zenritix", dataFolderPath, scan.FileId, scanLayer.GateName, mipLevel);
            // Reads the texture back from the graphics device so each level is written as plain
            // floats.
            float[] textureData = texture.GetData<float>(0);
            zipWriter.Write(textureData, texture.Width, texture.Height, mipFilePath);
        }

        private void GenerateMipTextures(float[] textureData, Scan scan, ScanLayer scanLayer, int dataWidth, int dataHeight)
        {
            // A single-channel 32-bit float texture, dataWidth by dataHeight, holding the
            // full-resolution samples as level 0.
            Texture2DBase mainMip = SharpDX.Toolkit.Graphics.Texture2D.New(mipRenderer.GraphicsDevice, dataWidth, dataHeight, PixelFormat.R32.Float, TextureFlags.ShaderResource, 1, ResourceUsage.Default);
            mainMip.SetData(textureData);
            WriteTextureToFile(scan, scanLayer, 0, mainMip);

            // Each pass builds the next level from the previous one and disposes the previous one
            // only after the new one exists; the last level is disposed after the loop.
            for (int n = 0; n < 3; n++)
            {
                Texture2DBase nextMip = mipRenderer.GenerateDataMip(mainMip, 1);
                mainMip.Dispose();

                WriteTextureToFile(scan, scanLayer, n + 1, nextMip);
                mainMip = nextMip;
            }

            mainMip.Dispose();
        }

        private string GetPlateName(MilaBex.FileFormats.FMTank.Plate plate, int trackIndex, int segmentIndex)
        {
            MilaBex.FileFormats.FMTank.RectangularPlate rectanglePlate = plate as MilaBex.FileFormats.FMTank.RectangularPlate;

            if (rectanglePlate != null)
            {
                return String.Format("Row:{0} Plate:{1} Track:{2} Seg:{3}", rectanglePlate.Row, rectanglePlate.PlateNum, trackIndex, segmentIndex);
            }

            MilaBex.FileFormats.FMTank.AnnularPlate annularPlate = plate as MilaBex.FileFormats.FMTank.AnnularPlate;
            if (annularPlate != null)
            {
                return String.Format("Annular:{0} Track:{1} Seg:{2}", annularPlate.PlateNum, trackIndex, segmentIndex);
            }

            // Any other plate type has no naming scheme and makes the import fail here.
            throw new Exception("Unhandled plate type");
        }

        private List<MilaBex.FileFormats.FMTank.TrackDataSet> LoadTrackData(StreamReader sr, int plateWidth, int trackStart, bool fromDatum, out int trackLength)
        {
            // Read in VS2i acquisition data - One large dataset broken up into segments
            List<MilaBex.FileFormats.FMTank.TrackDataSet> trackData = new List<MilaBex.FileFormats.FMTank.TrackDataSet>();
            // blockStart holds the previous reading's offset for gap detection, offset the first
            // reading's offset in the current segment, and readingOffset the latest one.
            int blockStart = 0;
            int offset = 0;
            int readingOffset = 0;
            bool isFirstReading = true;
            string line = "";
            List<byte[]> currentData = new List<byte[]>();

            while (!sr.EndOfStream)
            {
                line = sr.ReadLine();
                // The sample total line closes the track; it and the line after it are consumed so
                // the next LoadTrackHeaderTags call starts past them.
                if (line.StartsWith("Total Samples:")) break;

                // Each reading line is an offset, a '|' and the space-separated samples.
                string[] columns = line.Split('|');
                readingOffset = Int32.Parse(columns[0].Trim(), CultureInfo.InvariantCulture);
                byte[] rowData = ParseData(columns[1].Trim());

                // The first reading seeds both counters, so it never counts as a gap.
                if (isFirstReading)
                {
                    blockStart = readingOffset;
                    offset = readingOffset;
                    isFirstReading = false;
                }

                // Arbitrary offset distance between readings that indicates a missing block of data.
                // Something that deviates by more than a small amount is missing data.
                if (readingOffset - blockStart > 15)
                {
                    // Example: readings at 100 to 150 followed by 200 differ by 50, so rows
                    // 100..150 close as one 51-row segment starting at offset 100, and 200 opens
                    // the next one because it is added below.
                    var dataSegment = CreateDataSegment(plateWidth, trackStart, offset, fromDatum, currentData);

                    // Discard data sets that have a tiny amount of real data.
                    // There is often one of these at the end of each section of data.
                    if (dataSegment.RawData.GetLength(1) >= 15)
                    {
                        trackData.Add(dataSegment);
                    }

                    offset = readingOffset;
                    currentData = new List<byte[]>();
                }

                blockStart = readingOffset;
                currentData.Add(rowData);
            }

            // Discard the line after the sample total
            sr.ReadLine();

            // Currentdata will not be empty if the scan crawler ended in the middle of a segment, but it has data.
            if (currentData.Count > 0)
            {
                var dataSegment = CreateDataSegment(plateWidth, trackStart, offset, fromDatum, currentData);
                if (dataSegment.RawData.GetLength(1) >= 15)
                {
                    trackData.Add(dataSegment);
                }
            }

            // The last reading's offset, or 0 if no reading line was read.
            trackLength = readingOffset;
            return trackData;
        }

        private MilaBex.FileFormats.FMTank.TrackDataSet CreateDataSegment(int plateWidth, int trackStart, int offset, bool fromDatum, List<byte[]> data)
        {
            var segment = new MilaBex.FileFormats.FMTank.TrackDataSet();

            // Readings taken away from the datum are stored in reverse order.
            byte[,] rawData = new byte[SEGMENT_DATA_WIDTH, data.Count];
            // With fromDatum true, rows keep file order and the segment starts at its first offset
            // measured from the track start.
            if (fromDatum == true)
            {
                for (int y = 0; y < data.Count; y++)
                {
                    for (int x = 0; x < SEGMENT_DATA_WIDTH; x++)
                    {
                        rawData[x, y] = data[y][x];
                    }
                }
                segment.StartX = offset - trackStart;
            }
            else
            {
                // Otherwise rows are written back to front, row y going to index Count-1-y.
                for (int y = 0; y < data.Count; y++)
                {
                    for (int x = 0; x < SEGMENT_DATA_WIDTH; x++)
                    {
                        rawData[x, data.Count - (y + 1)] = data[y][x];
                    }
                }

                // Example: plate width 2000, track start 100, first offset 300 and 50 rows give
                // StartX = 300 - 1900 - 50 = -1650.
                segment.StartX = offset - (plateWidth - trackStart) - (data.Count);
            }

            segment.RawData = rawData;
            // ScannedLength is the row count, the same as the second dimension of RawData.
            segment.ScannedLength = data.Count;
            return segment;
        }

        private byte[] ParseData(string dataString)
        {
            // Splits on single spaces, so two spaces in a row yield an empty token that Byte.Parse
            // rejects; only the first 15 tokens are used, fewer throw, and any value outside 0-255
            // throws.
            string[] digits = dataString.Split(' ');
            byte[] data = new byte[SEGMENT_DATA_WIDTH];

            for (int n = 0; n < SEGMENT_DATA_WIDTH; n++)
            {
                data[n] = Byte.Parse(digits[n]);
            }

            return data;
        }

        private void SetRectangularPlateData(MilaBex.FileFormats.FMTank.RectangularPlate plate, Dictionary<string, string> plateHeaderTags, int rowNum, int plateNum)
        {
            plate.Row = rowNum;
            plate.PlateNum = plateNum;

            // Width and Length are read with the invariant culture, so a decimal point is expected
            // whatever the machine locale.
            plate.size = new SizeF(
                float.Parse(plateHeaderTags["Width"], CultureInfo.InvariantCulture),
                float.Parse(plateHeaderTags["Length"], CultureInfo.InvariantCulture)
            );

            // Only the exact text True selects Horizontal; anything else, including other casing,
            // gives Vertical.
            plate.Orientation = plateHeaderTags["Horizontal"] == "True"
                ? MilaBex.FileFormats.FMTank.Plate.PlateOrientation.Horizontal
                : MilaBex.FileFormats.FMTank.Plate.PlateOrientation.Vertical;

            // A scan pattern other than 1 or 2 leaves Mode as it was.
            if (plateHeaderTags["Scan pattern"] == SCAN_PATTERN_PARALLEL)
                plate.Mode = MilaBex.FileFormats.FMTank.Plate.ScanMode.Parallel;
            if (plateHeaderTags["Scan pattern"] == SCAN_PATTERN_RASTER)
                plate.Mode = MilaBex.FileFormats.FMTank.Plate.ScanMode.Raster;

            // Start Corner 1 to 4 maps to a corner; any other value leaves Reference as it was.
            switch (plateHeaderTags["Start Corner"])
            {
                case "1": plate.Reference = MilaBex.FileFormats.FMTank.Plate.PlateReference.TopLeft; break;
                case "2": plate.Reference = MilaBex.FileFormats.FMTank.Plate.PlateReference.TopRight; break;
                case "3": plate.Reference = MilaBex.FileFormats.FMTank.Plate.PlateReference.BottomLeft; break;
                case "4": plate.Reference = MilaBex.FileFormats.FMTank.Plate.PlateReference.BottomRight; break;
            }
        }

        private Dictionary<string, string> LoadPlateHeaderTags(StreamReader sr)
        {
            Dictionary<string, string> header = new Dictionary<string, string>();
            string line = "";
            while (!sr.EndOfStream)
            {
                line = sr.ReadLine().Trim();
                // Reading stops at the TrackData marker, which is consumed.
                if (line == "************ TrackData ************") break;

                // Splits at the first colon and trims only the whole line, so spaces around the
                // colon stay in key and value; any line without a colon, blank ones included,
                // makes Substring throw, and a repeated key keeps its last value.
                string key = line.Substring(0, line.IndexOf(':'));
                string value = line.Substring(line.IndexOf(':') + 1);
                header[key] = value;
            }

            return header;
        }

        private Dictionary<string, string> LoadTrackHeaderTags(StreamReader sr)
        {
            Dictionary<string, string> header = new Dictionary<string, string>();
            string line = "";
            while (!sr.EndOfStream)
            {
                line = sr.ReadLine().Trim();
                // Stops after consuming the Readings: line, so the next line read is the first
                // reading.
                if (line == "Readings:") break;

                // Unlike the plate header, key and value are each trimmed, so "X1 : 100" gives key
                // X1 and value 100.
                string key = line.Substring(0, line.IndexOf(':')).Trim();
                string value = line.Substring(line.IndexOf(':') + 1).Trim();
                header[key] = value;
            }

            return header;
        }

        private void LoadAnnularPlates(MilaBex.FileFormats.FMTank.Tank tank, Layout targetLayout, string folderPath)
        {
            // Same folder scan as for rectangular plates, using the annular file pattern.
            string[] matches = Directory.GetFiles(folderPath);
            foreach (string match in matches)
            {
                Match m = Regex.Match(Path.GetFileName(match), ANNULAR_PLATE_REGEX);
                if (m.Success)
                {
                    int annularNum = Int32.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
                    LoadAnnularPlate(tank, targetLayout, match, annularNum);
                }
            }
        }

        private void LoadAnnularPlate(MilaBex.FileFormats.FMTank.Tank tank, Layout targetLayout, string filePath, int annularNum)
        {
            using (StreamReader sr = new StreamReader(filePath))
            {

            }
        }
    }
}
