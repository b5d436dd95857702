/*
 * Imports a Floormap 3D tank inspection: it reads the tank description from XML, copies its
 * calibration files into the calibration store, then reads each plate and its tracks from binary
 * files and turns every usable track segment into a scan with several data layers. Import sets the
 * shared fields (layout, paths, tank, renderer, zip writer) that every later step reads, so it
 * must run first. Calibrations are loaded before plates because scan creation looks up the
 * calibration map by index. Each layer's bytes become float textures, written at four mip levels
 * through the renderer and zip writer, after which the plate's raw segment data is released.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.Services.Importers;
using ZENRITIX.Data;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.WPF.Services;
using MilaBex.FileFormats.FMTank;
using PixelFormat = SharpDX.Toolkit.Graphics.PixelFormat;

namespace ZENRITIX.Floormap.Services.Importers
{
    public class FM3DTankImporter
    {
        #region Fields

        /// <summary>
        /// File extensions are matched against a lowercased extension, so they stay lowercase here.
        /// </summary>
        private const string FM3_RECTANGULAR_PLATE_EXT = ".fm3rectangular";
        private const string FM3_ANNULAR_PLATE_EXT = ".fm3annular";
        private const string FM3_SKETCHED_PLATE_EXT = ".fm3sketched";
        private const string FM3_CALIBRATION_FILE_EXT = ".fm3cal";
        private const string FM3_TRACK_EXT = ".fm3track";

        private const string BSF_LAYER_KEY = "BSF";

        /// <summary>
        /// Divides the segment's scanned length to give its row count; the scan's display height is
        /// that count doubled.
        /// </summary>
        private const int FLOORMAP_DATA_SCALE = 2;
        /// <summary>
        /// Number of columns taken from each source row for one layer, starting at one of the
        /// offsets below.
        /// </summary>
        private const int SEGMENT_DATA_WIDTH = 64;
        private const int FLOORMAP3D_TRACK_WIDTH = 300;
        
        /// <summary>
        /// Column offsets into each source byte row. The BSF array yields three layers (MFL at 128,
        /// MFLi at 0, Stars at 64), and the raw data yields Raw X at 64 and Raw Y at 128.
        /// </summary>
        private const int DEFAULT_DATA_OFFSET = 128;
        private const int MFLI_DATA_OFFSET = 0;
        private const int STARS_DATA_OFFSET = 64;
        private const int RAWX_DATA_OFFSET = 64;
        private const int RAWY_DATA_OFFSET = 128;

        private const float DEFAULT_SOURCE_MULTIPLIER = 1.0f;
        /// <summary>
        /// Scales a byte into the range 0 to just under 100; for example 128 becomes 128 * 100 /
        /// 256 = 50.0 and 255 becomes about 99.6.
        /// </summary>
        private const float BYTE_SOURCE_MULTIPLIER = 100.0f / 256.0f;

        private string fm3InspectionPath;
        private string platesFolderPath;

        private Layout layout;
        private Tank tank;
        private MipRenderer mipRenderer;
        private ZipWriter zipWriter;
        private string dataFolderPath;
        
        /// <summary>
        /// Maps a calibration's position in the tank's calibration list to the id of its copy in
        /// the calibration store. A calibration that failed to copy has no entry.
        /// </summary>
        private Dictionary<int, string> calibrationFileMap = new Dictionary<int, string>(); 

        /// <summary>
        /// Filled as scans are created, in plate, track and segment order.
        /// </summary>
        public List<Scan> ImportedScans { get; private set; } = new List<Scan>();

        #endregion

        #region Constructors

        public FM3DTankImporter()
        {
           
        }

        #endregion

        #region Methods

        /// <summary>
        /// The whole import runs on the caller's thread and any plate or track read error escapes
        /// from here; only calibration copy errors are caught and reported.
        /// </summary>
        public Tank Import(Layout layout, string fm3InspectionPath)
        {
            var fileManagerService = ServiceManager.GetService<IFileManagerService>();

            dataFolderPath = fileManagerService.GetScansPath(layout.InspectionId);
            this.layout = layout;
            this.fm3InspectionPath = fm3InspectionPath;
            this.platesFolderPath = Path.Combine(Path.GetDirectoryName(this.fm3InspectionPath), "Plates");

            tank = new Tank();

            XmlSerializer xmlSerializer = new XmlSerializer(typeof(Tank));

            using (FileStream openStream = File.OpenRead(this.fm3InspectionPath))
            {
                // Replaces the empty Tank made just above; the plate list from this XML is then
                // extended, not replaced, by the binary plate files.
                tank = (Tank) xmlSerializer.Deserialize(openStream);
            }

            //Load calibrations
            LoadCalibrations(Path.GetDirectoryName(this.fm3InspectionPath));

            // The zip writer and every texture use this renderer's graphics device, so all plate
            // loading has to finish inside this using block before the renderer is disposed.
            using (mipRenderer = new MipRenderer())
            {
                zipWriter = new ZipWriter(mipRenderer.GraphicsDevice);

                tank.Plates.AddRange(LoadAllPlates(platesFolderPath));
            }

            return tank;
        }

        private void LoadCalibrations(string calibrationFolder)
        {
            // The index rises even when a copy fails, so indices stay aligned with positions in
            // the tank's calibration list, which plates refer to by number.
            int fileIndex = 0;

            foreach (var calibrationFile in ListAllCalibrationFiles(calibrationFolder))
            {
                LoadCalibration(calibrationFile, fileIndex);

                fileIndex++;
            }
        }

        private void LoadCalibration(string calibrationFile, int calibrationIndex)
        {
            try {
                // Each copy gets a fresh GUID name, so importing the same file twice gives two
                // separate stored calibrations.
                string calibrationId = Guid.NewGuid().ToString();
                var outputFilePath = Path.Combine(ServiceManager.GetService<IFileManagerService>().CalibrationPath, calibrationId);

                File.Copy(calibrationFile, outputFilePath);

                calibrationFileMap.Add(calibrationIndex, calibrationId);
            }
            catch (Exception ex)
            {
                // The failure is reported as a progress message and the import carries on; plates
                // linked to this index then get no calibration id.
                ServiceManager.GetService<IEventAggregator>().GetEvent<ProgressMessageEvent>()
                    .Publish(new ProgressMessageEventArgs(
                        $"Error loading calibration '{calibrationFile}' : {ex.Message}", ProgressMessageType.Error));
            }
        }

        /// <summary>
        /// Names in the tank XML are treated as relative to the folder holding the inspection file.
        /// </summary>
        private IEnumerable<string> ListAllCalibrationFiles(string calibrationFolder)
        {
            foreach (var calFile in tank.CalibrationFile)
            {
                yield return Path.Combine(calibrationFolder, calFile);
            }
        }

        /// <summary>
        /// Reads every track file in the plate's folder, not just ones tied to the plate by name,
        /// and records where each came from.
        /// </summary>
        private List<Track> LoadAllTracks(string plateFilePath)
        {
            List<Track> tracks = new List<Track>();
            List<string> filePaths = ListAllTrackFiles(plateFilePath);

            // The binder decides which types the formatter may resolve while reading the stream.
            var formatter = new BinaryFormatter { Binder = new TankFileBinder() };

            foreach (var filePath in filePaths)
            {
                using (FileStream openStream = File.OpenRead(filePath))
                {
                    Track loadedTrack = (Track)formatter.Deserialize(openStream);
                    loadedTrack.TrackFilePath = filePath;
                    tracks.Add(loadedTrack);
                }
            }

            return tracks;
        }

        private List<string> ListAllTrackFiles(string plateFilePath)
        {
            string plateFolder = Path.GetDirectoryName(plateFilePath);
            List<string> plateFilePaths = new List<string>();
            // Picks up every file with the track extension in the plate's folder; an empty folder
            // gives an empty list and a plate with no scans.
            plateFilePaths.AddRange(Directory.GetFiles(plateFolder, "*" + FM3_TRACK_EXT));

            return plateFilePaths;
        }

        protected void SetFileProgress(double progress)
        {
            ServiceManager.GetService<IEventAggregator>().GetEvent<FileProgressEvent>()
                .Publish(new FileProgressEventArgs(progress));
        }

        private List<Plate> LoadAllPlates(string platesFolderPath)
        {
            List<Plate> loadedPlates = new List<Plate>();
            // Reads from the field set in Import rather than from the parameter of the same name.
            var plateFilePaths = ListAllPlateFiles(this.platesFolderPath);

			// A double keeps the division below from being integer division; with four plates the
			// values sent are 0.25, 0.5, 0.75 and 1.0, each sent before that plate is read.
			var count = 0.0;
            foreach (var plateFilePath in plateFilePaths)
            {
				count += 1;

				SetFileProgress(count/plateFilePaths.Count);

				string fileExtension = Path.GetExtension(plateFilePath).ToLower();
                
                Plate loadedPlate = null;
                switch (fileExtension)
                {
                    case FM3_ANNULAR_PLATE_EXT:
                        loadedPlate = LoadPlate<AnnularPlate>(plateFilePath);
                        break;
                    case FM3_RECTANGULAR_PLATE_EXT:
                        loadedPlate = LoadPlate<RectangularPlate>(plateFilePath);
                        break;
                    case FM3_SKETCHED_PLATE_EXT:
                        // A sketched plate file is listed by ListAllPlateFiles but stops the whole
                        // import here.
                        throw new Exception("Unsupported plate type");
                    default:
                        throw new Exception("Unknown plate type");
                }

                // Tracks must be attached before scans are made, since CreateScansForPlate walks
                // plate.Tracks.
                loadedPlate.Tracks = LoadAllTracks(plateFilePath);

                var plateName = Path.GetFileNameWithoutExtension(plateFilePath);
                CreateScansForPlate(plateName, loadedPlate, layout);

                // Must come after CreateScansForPlate, which reads RawData and the sandbox data
                // that this clears.
                ReleaseRawData(loadedPlate);

                loadedPlates.Add(loadedPlate);
            }

            return loadedPlates;
        }

        /// <summary>
        /// The cast throws if the file holds a different type from the one its extension selected.
        /// </summary>
        private T LoadPlate<T>(string plateFilePath)
        {
            var formatter = new BinaryFormatter { Binder = new TankFileBinder() };

            using (FileStream openStream = File.OpenRead(plateFilePath))
            {
                return (T)formatter.Deserialize(openStream);
            }     
        }

        private List<string> ListAllPlateFiles(string platesFolderPath)
        {
            // Order sets the order paths are added when one folder holds more than one of these
            // files.
            var fileExt = new[] {FM3_ANNULAR_PLATE_EXT, FM3_RECTANGULAR_PLATE_EXT, FM3_SKETCHED_PLATE_EXT};

            var allPaths = new List<string>();
            foreach (var platesFolder in Directory.GetDirectories(platesFolderPath))
            {
                DirectoryInfo di = new DirectoryInfo(platesFolder);
                // Each plate lives in its own subfolder with a file named after that folder, e.g.
                // Plates/P7/P7.fm3annular.
                var uid = Path.Combine(platesFolder, di.Name);

                foreach (var ext in fileExt)
                {
                    var filePath = uid + ext;

                    if (File.Exists(filePath))
                    {
                        allPaths.Add(filePath);
                    }
                }
            }

            return allPaths;
        }

        /// <summary>
        /// Only the bulky per-segment data is dropped; the plate, tracks and segments, including
        /// the FileId and ScanId written during scan creation, stay in the returned tank.
        /// </summary>
        private void ReleaseRawData(Plate plate)
        {
            foreach (var track in plate.Tracks)
            {
                foreach (var segment in track.Segments)
                {
                    segment.RawData = null;
                    segment.HeaderData = null;
                    segment.filterSandbox.ProcessedStoredData.Clear();
                    segment.filterSandbox = null;
                }
            }
        }

        /// <summary>
        /// Track and segment indices start at 1 and only appear in scan names; a skipped segment
        /// still uses up its segment number.
        /// </summary>
        private void CreateScansForPlate(string plateName, Plate plate, Layout targetLayout)
        {
            using (TagController tagController = new TagController())
            using (ScanController scanController = new ScanController())
            {
                int trackIndex = 1;

                foreach (var track in plate.Tracks)
                {
                    int segmentIndex = 1;

                    foreach (var segment in track.Segments)
                    {
                        int width = SEGMENT_DATA_WIDTH;
                        // The cast applies before the division, so a scanned length of 1001.9
                        // gives 1001 / 2 = 500 rows.
                        int height = (int)segment.ScannedLength / FLOORMAP_DATA_SCALE;
                        int startX = (int)segment.StartX;

                        if (height <= 0 || startX < 0)
                            continue;

                        var rectangularPlate = plate as RectangularPlate;

                        // Don't allow segments beyond bounds of rectangular plate
                        if (rectangularPlate != null && (height > rectangularPlate.size.Width || startX > rectangularPlate.size.Width))
                        {
                            continue;
                        }

                        // Layer numbers run from 1 in the order layers are added. A sandbox with
                        // keys A then BSF gives A=1, MFL=2, MFLi=3, Stars=4, Raw X=5, Raw Y=6.
                        int layerIndex = 1;
                        
                        var scan = new Scan()
                        {
                            FileId = Guid.NewGuid(),
                            InspectionId = targetLayout.InspectionId,
                            SourceType = "CSCAN",
                            Name = $"PLATE {plateName} TRACK {trackIndex} SEG {segmentIndex}",
                            LastWriteTime = DateTime.Now,
                            DeviceId = 1,
                            DataWidth = width,
                            DataHeight = height,
                            Width = FLOORMAP3D_TRACK_WIDTH,
                            Height = height * 2,
                        };

                        // A missing index, or a calibration that failed to copy, leaves the scan
                        // with no CalibrationId.
                        if (calibrationFileMap.ContainsKey(plate.AssociatedCalibrationIndex))
                        {
                            scan.CalibrationId = calibrationFileMap[plate.AssociatedCalibrationIndex];
                        }

                        ServiceManager.GetService<IEventAggregator>().GetEvent<ProgressMessageEvent>()
                            .Publish(new ProgressMessageEventArgs($"Importing \"{scan.Name}\"", ProgressMessageType.Information));
                        // The scan is saved before its tags and layers, which refer to it; Id is
                        // read only after this call.
                        scanController.AddScan(scan);
                        ImportedScans.Add(scan);
                        tagController.AddTag(scan, "Source Type", "Floormap3D", TagGroup.Scan, TagDataType.String, true);
                        tagController.AddTag(scan, "Notes", "", TagGroup.Scan, TagDataType.String, false);

                        segment.FileId = scan.FileId;
                        segment.ScanId = scan.Id;
                        // width and height are reused as out values here, so after the first layer
                        // they hold the texture size (64 columns and the source's row count)
                        // instead of the values used for the scan.
                        foreach (var rawChannelEntry in segment.filterSandbox.ProcessedStoredData)
                        {
                            if (rawChannelEntry.Key != BSF_LAYER_KEY)
                            {
                                var textureData = GetTextureData(segment, rawChannelEntry.Key,
                                    DEFAULT_SOURCE_MULTIPLIER, DEFAULT_DATA_OFFSET, out width,
                                    out height);
                                CreateScanLayer(scanController, scan, textureData, layerIndex,
                                    rawChannelEntry.Key, width, height,
                                    MeasurementDataType.Percentage_Loss);
                                layerIndex++;
                            }
                            else
                            {
                                // MFL
                                {
                                    // The one BSF array is read three times at different column
                                    // offsets to make three separate layers.
                                    var textureData = GetTextureData(segment, rawChannelEntry.Key,
                                        BYTE_SOURCE_MULTIPLIER, DEFAULT_DATA_OFFSET, out width,
                                        out height);
                                    CreateScanLayer(scanController, scan, textureData, layerIndex, "MFL",
                                        width, height, MeasurementDataType.MFL);
                                    layerIndex++;
                                }

                                // MFLi
                                {
                                    var textureData = GetTextureData(segment, rawChannelEntry.Key, BYTE_SOURCE_MULTIPLIER, MFLI_DATA_OFFSET, out width,
                                        out height);
                                    CreateScanLayer(scanController, scan, textureData, layerIndex, "MFLi",
                                        width, height, MeasurementDataType.MFLi);
                                    layerIndex++;
                                }

                                // Stars
                                {
                                    var textureData = GetTextureData(segment, rawChannelEntry.Key, BYTE_SOURCE_MULTIPLIER, STARS_DATA_OFFSET, out width,
                                        out height);
                                    CreateScanLayer(scanController, scan, textureData, layerIndex, "Stars",
                                        width, height, MeasurementDataType.STARS);
                                    layerIndex++;
                                }
                                
                            }
                        }

                        // Raw X
                        {
                            // The raw layers are added for every segment that got this far,
                            // whether or not the sandbox had any entries.
                            var textureData = GetTextureData(segment.RawData, BYTE_SOURCE_MULTIPLIER, RAWX_DATA_OFFSET, out width,
                                out height);
                            CreateScanLayer(scanController, scan, textureData, layerIndex, "Raw X",
                                width, height, MeasurementDataType.MFL);
                            layerIndex++;
                        }

                        // Raw Y
                        {
                            var textureData = GetTextureData(segment.RawData, BYTE_SOURCE_MULTIPLIER, RAWY_DATA_OFFSET, out width,
                                out height);
                            CreateScanLayer(scanController, scan, textureData, layerIndex, "Raw Y",
                                width, height, MeasurementDataType.MFL);
                            layerIndex++;
                        }

                        segmentIndex++;
                    }

                    trackIndex++;
                }
            }
        }

        /// <summary>
        /// The layer is stored before its textures are written; its GateName becomes part of each
        /// texture file name.
        /// </summary>
        private void CreateScanLayer(ScanController scanController, Scan scan, float[] textureData, int layerIndex, string key, int dataWidth,
            int dataHeight, MeasurementDataType measurementType)
        {
            var layer = new ScanLayer()
            {
                LayerNumber = layerIndex,
                GateName = key,
                ScanId = scan.Id,
                ScanFileId = scan.FileId,
                GateType = (int) measurementType
            };

            scanController.AddScanLayer(layer);

            GenerateMipTextures(textureData, scan, layer, dataWidth, dataHeight);
        }
        
        private void GenerateMipTextures(float[] textureData, Scan scan, ScanLayer scanLayer, int dataWidth,
            int dataHeight)
        {
            // Single-channel 32-bit float texture, one texel per source value.
            SharpDX.Toolkit.Graphics.Texture2DBase currentTexture = SharpDX.Toolkit.Graphics.Texture2D.New(mipRenderer.GraphicsDevice, dataWidth, dataHeight, PixelFormat.R32.Float);
            currentTexture.SetData(textureData);

            // Level 0 is written straight from the full-size texture.
            WriteTextureToFile(scan, scanLayer, 0, currentTexture.Width, currentTexture.Height, currentTexture.GetData<float>());

            // Builds three more levels, each from the previous one, giving files for mip levels 0
            // to 3.
            for (int mipIndex = 0; mipIndex < 3; mipIndex++)
            {
                var newTexture = mipRenderer.GenerateDataMip(currentTexture, 1);
                // The previous level is disposed as soon as the next one exists; the last one is
                // disposed after the loop.
                currentTexture.Dispose();

                WriteTextureToFile(scan, scanLayer, mipIndex + 1, newTexture.Width, newTexture.Height, newTexture.GetData<float>());
                currentTexture = newTexture;
            }

            currentTexture.Dispose();
        }

        /// <summary>
        /// Throws if the sandbox has no entry for the key.
        /// </summary>
        private float[] GetTextureData(TrackDataSet segment, string key, float sourceMultiplier, int dataOffset, out int outWidth, out int outHeight)
        {
            var sourceData = segment.filterSandbox.ProcessedStoredData[key];
            return GetTextureData(sourceData, sourceMultiplier, dataOffset, out outWidth, out outHeight);
        }

        private float[] GetTextureData(byte[,] sourceData, float sourceMultiplier, int dataOffset, out int outWidth, out int outHeight)
        {
            int width = SEGMENT_DATA_WIDTH;
            // Rows come from the first dimension; each row must have at least dataOffset + 64
            // columns or the read below throws.
            int height = sourceData.GetLength(0);

            var textureData = new float[width * height];

            int index = 0;

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Output is row-major with 64 floats per row, so source row y, column
                    // dataOffset + x lands at index y * 64 + x.
                    textureData[index] = sourceMultiplier * sourceData[y, x + dataOffset];
                    index++;
                }
            }

            outWidth = width;
            outHeight = height;
            return textureData;
        }

        private void WriteTextureToFile(Scan scan, ScanLayer scanLayer, int mipLevel, int textureWidth, int textureHeight,
            float[] textureData)
        {
            // One file per scan, layer and mip level, e.g. {FileId}_MFL_2.zenritix; two layers
            // with the same GateName in one scan would share file names.
            string fileName = string.Format(@"{0}\{1}_{2}_{3}.zenritix", dataFolderPath, scan.FileId, scanLayer.GateName, mipLevel);
            zipWriter.Write(textureData, textureWidth, textureHeight, fileName);
        }

        #endregion
    }
}
