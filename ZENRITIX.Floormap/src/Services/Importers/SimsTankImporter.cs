/*
 * Converts a saved tank, stored as a folder of binary-serialized files, into a Tank model of
 * rectangular and annular plates with positioned tracks. For each scanned segment of a track it
 * also creates a Scan record with three layers and writes float textures plus three mip levels to
 * disk. Import is the only entry point. It sets the shared state (formatter, renderer, zip writer,
 * output folder, layout), fills the static Common.CommonAtt settings from Setup.dat, and then
 * loads rectangular plates before annular ones. The helpers that run later read those settings,
 * above all MachineUsed, to choose defect length and texture size.
 */
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.Services.Importers;
using FloormapVS;
using static FloormapVS.DataStruct;
using SharpDX;
using SharpDX.Toolkit.Graphics;
using MilaBex.FileFormats.FMTank;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using Plate = MilaBex.FileFormats.FMTank.Plate;
using Track = MilaBex.FileFormats.FMTank.Track;
using Tank = MilaBex.FileFormats.FMTank.Tank;
using Point = System.Drawing.Point;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Services;
using ZENRITIX.Data.EF;
using SharpDX.Direct3D11;
using ZENRITIX.Data.Controllers;
using Milabex.WPF.Services;
using Texture2D = SharpDX.Toolkit.Graphics.Texture2D;

namespace ZENRITIX.Floormap.Services.Importers
{
    public class SimsTankImporter
    {
        /// <summary>
        /// Matched against the bare file name, and Regex.Match searches anywhere in it. Group 1
        /// becomes the row and group 2 the plate number, so "r2p7.plf" gives row 2, plate 7.
        /// </summary>
        private const string RECTANGULAR_PLATE_REGEX = @"r([0-9]+)p([0-9]+).plf";
        private const string ANNULAR_PLATE_REGEX = @"r([0-9]+).anf";

        private const string COMMON_DATA_FILENAME = "Setup.dat";

        /// <summary>
        /// Both annular file names are resolved against the folder holding the tank file, not
        /// against dataFolderPath.
        /// </summary>
        private const string ANNULAR_TRACKS_FILENAME = "Annular_tracks.dat";
        private const string ANNULAR_TYPE_FILENAME = "Annular_type.dat";
        private const string OUTER_RINGS_FILENAME = "Outer_rings.dat";
        private const string COMMON_FILENAME = "Common.dat";

        /// <summary>
        /// Tracks shorter than this are skipped only when the machine is VS1. The check applies to
        /// both longitudinal and transverse tracks.
        /// </summary>
        private const int MINIMUM_VS2_TRACK_LENGTH = 160;
        private const int VS2_TRANSVERSE_OFFSET = 120;

        /// <summary>
        /// These index the array that CreateScanAndLayers fills in the order top, bottom, combined.
        /// Changing that order means changing these values.
        /// </summary>
        private int TOP_LAYER_INDEX = 0;
        private int BOTTOM_LAYER_INDEX = 1;
        private int TOP_BOTTOM_LAYER_INDEX = 2;

        /// <summary>
        /// Compared with a transverse track's upper-cased ScanDirection. Any other value mirrors
        /// the track's Y coordinates against the plate width.
        /// </summary>
        private const string SCAN_DIRECTION_NORMAL = "SAME";

        /// <summary>
        /// Each Scan created by CreateScanAndLayers is appended here. Import does not clear the
        /// list, so a second import on the same instance adds to the scans already listed.
        /// </summary>
        public List<Scan> ImportedScans { get; private set; } = new List<Scan>();

        /// <summary>
        /// Created and disposed by Import's using block. zipWriter and cscanGenerator are built on
        /// its GraphicsDevice, so all texture work must happen inside that block.
        /// </summary>
        private MipRenderer mipRenderer;
        private ZipWriter zipWriter;
        /// <summary>
        /// Output folder for the texture files, taken from the file manager for the layout's
        /// inspection.
        /// </summary>
        private string dataFolderPath;
        /// <summary>
        /// One formatter with TankFileBinder is reused for every file read during the import.
        /// </summary>
        private BinaryFormatter binaryFormatter;

        private CScanGenerator cscanGenerator;
        /// <summary>
        /// Supplies the InspectionId stamped on every Scan.
        /// </summary>
        private Layout targetLayout;

        /// <summary>
        /// Returns the filled Tank; the Scan records and texture files are produced as a side
        /// effect. Rectangular plates are added to tank.Plates before annular plates.
        /// </summary>
        public Tank Import(Layout targetLayout, string filePath)
        {
            ServiceManager.GetService<IEventAggregator>().GetEvent<ProgressMessageEvent>()
                .Publish(new ProgressMessageEventArgs(string.Format("Importing tank from file '{0}'", filePath), ProgressMessageType.Information));

            // Get the uploads folder path from which we initially load files.
            dataFolderPath = ServiceManager.GetService<IFileManagerService>().GetScansPath(targetLayout.InspectionId);

            // BinaryFormatter consults its Binder to resolve each serialized type name, so every
            // file read below goes through TankFileBinder.
            binaryFormatter = new BinaryFormatter { Binder = new TankFileBinder() };

            this.targetLayout = targetLayout;
            Tank tank = new Tank();
            tank.Plates = new List<Plate>();
            // All plate loading sits inside this block because every texture is generated on the
            // renderer's device and must be finished before it is disposed.
            using (mipRenderer = new MipRenderer())
            {
                zipWriter = new ZipWriter(mipRenderer.GraphicsDevice);
                cscanGenerator = new CScanGenerator(mipRenderer.GraphicsDevice);
                TankSave tankSave;
                using (FileStream fileStream = File.OpenRead(filePath))
                {
                    // Only the Annular settings of the save are used below. The cast throws if the
                    // stream's root object is of another type.
                    tankSave = (TankSave)binaryFormatter.Deserialize(fileStream);
                }
                string folderPath = Path.GetDirectoryName(filePath);
                string commonPath = Path.Combine(folderPath, "Setup.dat");

                // Must run before plate loading, because the values read later from
                // Common.CommonAtt are set here: MachineUsed, DefectLengthinMM_3D and
                // NumberOfChannelsToConsume.
                DeserializeCommon(commonPath);
                LoadRectangularPlates(tank, targetLayout, folderPath);
                LoadAnnularPlates(tank, targetLayout, folderPath, tankSave.Annular);
            }
            return tank;
        }

        /// <summary>
        /// The settings file is a series of objects serialized one after another. Each Deserialize
        /// call consumes exactly the next value, so the read order must match the write order, and
        /// reordering a line shifts every later field.
        /// </summary>
        private void DeserializeCommon(string commonPath)
        {
            // A fresh instance is made, so any field not read below keeps its default rather than
            // a value from an earlier import.
            Common.CommonAtt = new Common.CommonAttributes();
            using (FileStream stream = File.OpenRead(commonPath))
            {
                // Some older tank files do not have the desired resolution as their first parameter serialized.  Add a try catch for this rare occasion.
                try
                {
                    Common.CommonAtt.CurrentImportResolution = (Common.ImportResoluton)binaryFormatter.Deserialize(stream);
                }
                catch (Exception ex)
                {
                    // Fallback used when the first value cannot be read as an import resolution.
                    Common.CommonAtt.CurrentImportResolution = Common.ImportResoluton.Normal;
                }

                // Read outside any try, so a failure here propagates out of Import. This value
                // later selects the defect length and texture sizes.
                Common.CommonAtt.MachineUsed = (Common.MachineType)binaryFormatter.Deserialize(stream);
                // If any read below throws, the fields read before it keep their values and the
                // rest keep the defaults of the new CommonAttributes.
                try
                {
                    Common.CommonAtt.TrackWidth3D = (int)binaryFormatter.Deserialize(stream);
                    Common.CommonAtt.NumberOfChannelsToConsume = (int)binaryFormatter.Deserialize(stream);
                    // Read to keep the stream aligned; the value is not stored.
                    int readingsPerChannel = (int)binaryFormatter.Deserialize(stream);
                    Common.CommonAtt.SideOffset = (int)binaryFormatter.Deserialize(stream);
                    Common.CommonAtt.DefectWidthinMM = (int)binaryFormatter.Deserialize(stream);
                    Common.CommonAtt.DefectLengthinMM_3D = (float)binaryFormatter.Deserialize(stream);
                    // Consumed and discarded so that the following reads line up with their
                    // fields.
                    binaryFormatter.Deserialize(stream);
                    Common.CommonAtt.DefaultStartOffset_3D = (int)binaryFormatter.Deserialize(stream);
                    Common.CommonAtt.NotJumpTrigger_3D = (int)binaryFormatter.Deserialize(stream);
                    Common.CommonAtt.NumberOfChannels_3D = (int)binaryFormatter.Deserialize(stream);
                    Common.CommonAtt.ChannelStart_3D = (int)binaryFormatter.Deserialize(stream);
                    Common.CommonAtt.ChannelEnd_3D = (int)binaryFormatter.Deserialize(stream);
                    Common.CommonAtt.NumberOfReadingsPerDefectBlock_3D = (int)binaryFormatter.Deserialize(stream);
                    Common.CommonAtt.DataDivisor_3D = (float)binaryFormatter.Deserialize(stream);
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// Callers pass a completed fraction between 0 and 1, such as items done divided by item
        /// count.
        /// </summary>
        protected void SetFileProgress(double progress)
        {
            ServiceManager.GetService<IEventAggregator>().GetEvent<FileProgressEvent>().Publish(new FileProgressEventArgs(progress));
        }

        /// <summary>
        /// Reads the annular type into Common.CommonAtt, then the per-plate track data. One
        /// AnnularPlate is built for each entry that has tracks. If no entry has tracks, empty
        /// plates are built from the save's plate count instead.
        /// </summary>
        private void LoadAnnularPlates(Tank tank, Layout targetLayout, string folderPath, Annular simsAnnular)
        {
            using (FileStream stream = File.OpenRead(Path.Combine(folderPath, ANNULAR_TYPE_FILENAME)))
            {
                Common.CommonAtt.Annular_type = (int)binaryFormatter.Deserialize(stream);
            }

            Outer_Annulars_track_data annularsTrackedData;
            using (FileStream stream = File.OpenRead(Path.Combine(folderPath, ANNULAR_TRACKS_FILENAME)))
            {
                annularsTrackedData = (Outer_Annulars_track_data)binaryFormatter.Deserialize(stream);
            }

            // Cast to int, so any fractional part of the diameter is dropped.
            tank.Diameter = (int)simsAnnular.InnerDiameter;
            // Advances for every entry, skipped or not, so a plate's rotation and number follow
            // its slot in the ring. If only entries 0 and 2 have tracks, they become plates 1 and
            // 3.
            int plateIndex = 0;
            bool hasPopulatedDuringImport = false;
            if (annularsTrackedData.Annular != null)
            {
                double val = 0;
                foreach (Annular_tracks annularPlate in annularsTrackedData.Annular)
                {
                    val++;
                    // Progress counts entries. After the third of 12 entries it publishes 0.25.
                    this.SetFileProgress(val / annularsTrackedData.Annular.Length);
                    if (annularPlate.NoOfTracks > 0)
                    {
                        hasPopulatedDuringImport = true;
                        // The entry count is used as the number of plates in the ring, and half
                        // the inner diameter as the outer radius of the plates.
                        LoadAnnularPlate(tank, targetLayout, annularPlate, annularsTrackedData.Annular.Length, simsAnnular.InnerDiameter / 2, simsAnnular.Width, plateIndex);
                    }
                    plateIndex++;
                }
            }

            // Also true when the Annular array is null, in which case the fallback plates are
            // built.
            if (!hasPopulatedDuringImport)
            {
                CreateEmptyAnnularPlates(tank, targetLayout, simsAnnular);
            }
        }

        /// <summary>
        /// Each plate is a ring sector described by its outer chord, inner chord, radial width and
        /// height. For example, with 12 plates, InnerDiameter 20000 and Width 500: angle = π/12,
        /// Length = 2·sin(π/12)·10000 ≈ 5176, BaseLength = 2·sin(π/12)·9500 ≈ 4917, Width =
        /// cos(π/12)·500 ≈ 482.
        /// </summary>
        private void CreateEmptyAnnularPlates(Tank tank, Layout targetLayout, Annular annular)
        {
            for (int i = 0; i < annular.NoOfPlates; i++)
            {
                // Half of the central angle that one plate spans.
                double angle = (2 * Math.PI / annular.NoOfPlates) / 2;
                double length = Math.Sin(angle) * (annular.InnerDiameter / 2);
                double innerAnnularDiameter = (annular.InnerDiameter / 2) - annular.Width;
                double baseLength = Math.Sin(angle) * innerAnnularDiameter;
                double annularLength = annular.Width;

                AnnularPlate plate = new AnnularPlate()
                {
                    Length = (int)(length * 2),
                    BaseLength = (int)(baseLength * 2),
                    AnnularLength = (int)annularLength,
                    Width = (int)(Math.Cos(angle) * (annularLength))
                };
                // Rotation in radians: plate i is turned by i full plate angles.
                plate.Rotation = (float)(i * (angle * 2));
                // Plate numbers are 1-based.
                plate.PlateNum = i + 1;

                plate.Tracks = new List<Track>();

                tank.Plates.Add(plate);
            }
        }

        /// <summary>
        /// Uses the same sector geometry as CreateEmptyAnnularPlates, with the ring size passed in.
        /// It then adds one Track per usable source track and builds that track's segments.
        /// </summary>
        private void LoadAnnularPlate(Tank tank, Layout targetLayout, Annular_tracks annular, int annularCount, double annularRadius, double annularLength, int plateIndex)
        {
            // A zero width is reported and replaced by 500, so AnnularLength and Width do not come
            // out as zero.
            if (annularLength == 0)
            {
                WriteImportMessage("Annular data is not valid!");
                annularLength = 500;
            }

            double angle = (2 * Math.PI / annularCount) / 2;
            double length = Math.Sin(angle) * annularRadius;
            double innerAnnularDiameter = annularRadius - annularLength;
            double baseLength = Math.Sin(angle) * innerAnnularDiameter;
            AnnularPlate plate = new AnnularPlate()
            {
                Length = (int)(length * 2),
                BaseLength = (int)(baseLength * 2),
                AnnularLength = (int)annularLength,
                Width = (int)(Math.Cos(angle) * (annularLength))
            };
            plate.Rotation = (float)(plateIndex * (angle * 2));
            plate.PlateNum = plateIndex + 1;
            plate.Tracks = new List<Track>();
            int defectLength = 0;
            // VS1 uses 250 and VS3D uses 300. Any other machine leaves 0, which removes the
            // half-length shift of Y below.
            switch (Common.CommonAtt.MachineUsed)
            {
                case Common.MachineType.VS1:
                    defectLength = 250;
                    break;
                case Common.MachineType.VS3D:
                    defectLength = 300;
                    break;
            }
            // Counts only the tracks actually imported, so the track numbers in scan names have no
            // gaps for skipped tracks.
            int trackOffset = 0;

            if (annular.Annular_track != null)
            {
                foreach (FloormapVS.DataStruct.Track simsTrack in annular.Annular_track)
                {
                    // Tracks with a null or empty NotsArr are skipped without a message.
                    if (simsTrack.NotsArr != null)
                    {
                        if (simsTrack.NotsArr != null && simsTrack.NotsArr.Length == 0)
                        {
                            continue;
                        }
                        Track track = new Track();
                        // Both ends share Y1, so the track runs along X, shifted by half the
                        // defect length. On VS1, Y1 = 1000 gives Y = 875.
                        track.Position = new PointF(simsTrack.X1, simsTrack.Y1 - defectLength / 2);
                        track.End = new PointF(simsTrack.X2, simsTrack.Y1 - defectLength / 2);
                        track.Segments = new List<TrackDataSet>();
                        plate.Tracks.Add(track);

                        CreateTrackSegments(plate, track, trackOffset, defectLength, simsTrack);
                        trackOffset++;
                    }
                }
            }

            tank.Plates.Add(plate);
        }

        /// <summary>
        /// Checks every file directly in the folder, in the order Directory.GetFiles returns them.
        /// Progress counts all files, not only the matching ones.
        /// </summary>
        private void LoadRectangularPlates(Tank tank, Layout targetLayout, string folderPath)
        {
            string[] files = Directory.GetFiles(folderPath);
            double val = 0;

            foreach (string file in files)
            {
                val++;
                this.SetFileProgress(val / files.Length);

                Match match = Regex.Match(Path.GetFileName(file), RECTANGULAR_PLATE_REGEX);
                if (match.Success)
                {
                    // The regex guarantees digits only, but a very long digit run still makes
                    // int.Parse throw OverflowException.
                    int row = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
                    int plateNum = int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture);

                    LoadRectangularPlate(tank, targetLayout, file, row, plateNum);
                }
            }
        }

        private void LoadRectangularPlate(Tank tank, Layout targetLayout, string filePath, int rowNum, int plateNum)
        {
            // Row and plate number are joined without a separator, so row 1, plate 12 reads
            // "Importing Plate 112".
            ServiceManager.GetService<IEventAggregator>().GetEvent<ProgressMessageEvent>()
                .Publish(new ProgressMessageEventArgs(string.Format("Importing Plate {0}{1}", rowNum, plateNum), ProgressMessageType.Information));

            RectangularPlate plate = new RectangularPlate();
            plate.Tracks = new List<Track>();
            FloormapVS.DataStruct.Plate simsPlate;
            using (FileStream fileStream = File.OpenRead(filePath))
            {
                simsPlate = (FloormapVS.DataStruct.Plate)binaryFormatter.Deserialize(fileStream);
            }

            // Must come before the track loop, which reads the plate's size, Orientation and Mode.
            SetRectangularPlateData(plate, simsPlate, rowNum, plateNum);

            int defectLength = 0;
            switch (Common.CommonAtt.MachineUsed)
            {
                case Common.MachineType.VS1:
                    defectLength = 250;
                    break;
                case Common.MachineType.VS3D:
                    defectLength = 300;
                    break;
            }
            // The running position across the tracks; it advances only for tracks that pass the
            // filters.
            float trackOffset = 0;

            if (simsPlate.Track != null)
            {
                // i counts every source track, skipped ones included. It is used both for raster
                // alternation and for scan names, so a skipped track still flips the raster
                // parity.
                for (int i = 0; i < simsPlate.Track.Count(); i++)
                {
                    FloormapVS.DataStruct.Track track = simsPlate.Track[i];
                    // Tracks with zero length or a null NotsArr are skipped.
                    if (track.Length == 0 || track.NotsArr == null)
                    {
                        continue;
                    }
                    if (track.NotsArr != null && track.NotsArr.Length == 0)
                    {
                        continue;
                    }
                    // Only import track on VS1 if it's larger than 160
                    if (Common.CommonAtt.MachineUsed == Common.MachineType.VS1 && track.Length < MINIMUM_VS2_TRACK_LENGTH)
                    {
                        continue;
                    }
                    // Sorted by Start so that NotsArr[0] is the earliest entry and each segment
                    // runs from one entry to the next. CreateTrackSegments walks this sorted
                    // array.
                    track.NotsArr = track.NotsArr.OrderBy(n => n.Start).ToArray();

                    Track segmentTrack = new Track();
                    segmentTrack.Segments = new List<TrackDataSet>();

                    GetOrientedSize(plate);
                    float startX = 0;
                    float trackPos = 0;
                    switch (plate.Orientation)
                    {
                        case Plate.PlateOrientation.Horizontal:
                            // The track starts where the first NotsArr entry ends.
                            startX = track.NotsArr[0].Ends;
                            trackPos = trackOffset;
                            // Each imported track moves the offset on by the defect length minus
                            // its overlap. On VS1 with an overlap of 20, tracks sit at 0, 230, 460
                            // and so on.
                            trackOffset += defectLength - track.Overlap;
                            // Horizontal plates only: a track that would run past the plate width
                            // is pulled back to end at it. With Width 1000, a track at 920 moves
                            // to 750 on VS1.
                            if (trackPos + defectLength > plate.size.Width)
                            {
                                trackPos = plate.size.Width - defectLength;
                            }
                            break;
                        case Plate.PlateOrientation.Vertical:
                            startX = track.NotsArr[0].Ends;
                            trackPos = trackOffset;
                            trackOffset += defectLength - track.Overlap;
                            break;
                    }
                    // In raster mode, odd-numbered tracks are mirrored along X against the plate
                    // height. With Height 2000, startX 100 and Length 1800, the track runs from
                    // 1900 to 200. The Y centre is trackPos plus half the defect length in integer
                    // division, which is 125 on VS1.
                    if (plate.Mode == Plate.ScanMode.Raster)
                        // inverse orientation every time
                        if (i % 2 == 1)
                        {
                            segmentTrack.Position = new PointF(plate.size.Height - startX, trackPos + defectLength / 2);
                            segmentTrack.End = new PointF(plate.size.Height - track.Length, trackPos + defectLength / 2);
                        }
                        else
                        {
                            segmentTrack.Position = new PointF(startX, trackPos + defectLength / 2);
                            segmentTrack.End = new PointF(track.Length, trackPos + defectLength / 2);
                        } else
                        {
                        segmentTrack.Position = new PointF(startX, trackPos + defectLength / 2);
                        segmentTrack.End = new PointF(track.Length, trackPos + defectLength / 2);
                    }


                    // Passes the source index i, not the count of imported tracks, as the track
                    // number.
                    CreateTrackSegments(plate, segmentTrack, i, defectLength, track);
                    plate.Tracks.Add(segmentTrack);
                }
            }

            if (simsPlate.Transverse != null)
            {
                for (int i = 0; i < simsPlate.Transverse.Count(); i++)
                {
                    Trans track = simsPlate.Transverse[i];
                    // Unlike longitudinal tracks, a transverse track with an empty NotsArr is
                    // still added, with no segments.
                    if (track.Length == 0 || track.NotsArr == null)
                    {
                        continue;
                    }
                    // Only import track on VS1 if it's larger than 160
                    if (Common.CommonAtt.MachineUsed == Common.MachineType.VS1 && track.Length < MINIMUM_VS2_TRACK_LENGTH)
                    {
                        continue;
                    }

                    track.NotsArr = track.NotsArr.OrderBy(n => n.Start).ToArray();

                    Track segmentTrack = new Track();
                    segmentTrack.Segments = new List<TrackDataSet>();

                    // The track spans from DistanceY to Length. With DistanceY 200 and Length
                    // 1500, realEnding is 1300 and End Y is 1500.
                    float realEnding = track.Length - track.DistanceY;
                    // The comparison ignores case because ScanDirection is upper-cased first.
                    if (track.ScanDirection.ToUpper() == SCAN_DIRECTION_NORMAL)
                    {
                        // A transverse track is a line of constant X at DistanceX plus half the
                        // defect length, running along Y.
                        segmentTrack.Position = new PointF(track.DistanceX + defectLength / 2, track.DistanceY);
                        segmentTrack.End = new PointF(track.DistanceX + defectLength / 2, track.DistanceY + realEnding);
                    }
                    else
                    {
                        // Otherwise Y is measured back from the plate width. With Width 3000,
                        // DistanceY 200 and realEnding 1300, the track runs from 2800 to 1500.
                        segmentTrack.Position = new PointF(track.DistanceX + defectLength / 2, plate.size.Width - track.DistanceY);
                        segmentTrack.End = new PointF(track.DistanceX + defectLength / 2, plate.size.Width - (track.DistanceY + realEnding));
                    }

                    CreateTransTrackSegments(plate, segmentTrack, i, defectLength, track);
                    plate.Tracks.Add(segmentTrack);
                }
            }
            // The plate is added even when it has no usable tracks.
            tank.Plates.Add(plate);
        }

        /// <summary>
        /// Returns the plate size with the larger side as width for Horizontal and as height for
        /// Vertical. It throws for any other orientation.
        /// </summary>
        private static SizeF GetOrientedSize(RectangularPlate plate)
        {
            float largerSize = (float)Math.Max(plate.size.Width, plate.size.Height);
            float smallerSize = (float)Math.Min(plate.size.Width, plate.size.Height);

            switch (plate.Orientation)
            {
                case Plate.PlateOrientation.Horizontal:
                    return new SizeF(largerSize, smallerSize);
                case Plate.PlateOrientation.Vertical:
                    return new SizeF(smallerSize, largerSize);
                default:
                    throw new Exception("Shouldn't be here");
            }
        }

        /// <summary>
        /// Follows the same segmenting as CreateTrackSegments, but start and end are measured from
        /// DistanceY and clamped at 0. It has no segment-length filter, so every NotsArr entry
        /// yields a segment.
        /// </summary>
        private void CreateTransTrackSegments(Plate plate, Track track, int trackIndex, int trackWidth, Trans simsTrack)
        {
            int segmentIndex = 1;

            if (simsTrack.NotsArr == null ||
                simsTrack.DefectArr == null)
            {
                return;
            }

            for (int notsIndex = 0; notsIndex < simsTrack.NotsArr.Length; notsIndex++)
            {
                // A start before DistanceY is clamped to 0.
                int relativeStart = simsTrack.NotsArr[notsIndex].Ends - simsTrack.DistanceY;
                if (relativeStart < 0)
                {
                    relativeStart = 0;
                }
                int relativeEnd;
                if (notsIndex == simsTrack.NotsArr.Length - 1)
                {
                    // Last element.  Just go to the end of the track
                    relativeEnd = simsTrack.Length - simsTrack.DistanceY;
                }
                else
                {
                    relativeEnd = simsTrack.NotsArr[notsIndex + 1].Start - simsTrack.DistanceY;
                }

                // Inclusive length: a segment from 0 to 299 is 300 long.
                int segmentLength = Math.Abs(relativeEnd - relativeStart) + 1;

                // The length along the track that one texture row covers: 15 on VS1, otherwise the
                // configured 3D defect length.
                float defectSizeY = Common.CommonAtt.MachineUsed == Common.MachineType.VS1 ? 15 : Common.CommonAtt.DefectLengthinMM_3D;
                // Texture columns: 16 on VS1, otherwise 64 divided by the channels consumed, in
                // integer division. For example, 4 channels give 16 and 3 give 21. A zero channel
                // count throws DivideByZeroException.
                int defectSize = Common.CommonAtt.MachineUsed == Common.MachineType.VS1 ? 16 : (64 / Common.CommonAtt.NumberOfChannelsToConsume);
                // The int-by-float division is already in floating point before Ceiling. A length
                // of 300 with a row length of 15 gives 20 rows, 301 gives 21, and one more row is
                // added below.
                int dataHeight = (int)Math.Ceiling((double)(segmentLength / defectSizeY));
                // For VS2, we have to split it into 64 vertical segments.
                Size dataSize = new Size(defectSize, dataHeight + 1);
                // segmentSize is the physical extent (track width by segment length) stored as the
                // Scan's Width and Height, while dataSize is the texture resolution.
                Size segmentSize = new Size(trackWidth, segmentLength);

                ScanLayer[] scanLayers;
                Scan scan = CreateScanAndLayers(plate, trackIndex, segmentIndex, dataSize, segmentSize, out scanLayers);

                // Each layer gets its own array: top uses only defects with TopOrBottom 0, bottom
                // only those with 100, and combined uses all of them.
                float[] trackTopTextureData = GetTransSegmentData(track, simsTrack, dataSize, trackWidth, relativeStart, relativeEnd, defectSizeY, SegmentDataSource.Top);
                GenerateMipTextures(trackTopTextureData, scan, scanLayers[TOP_LAYER_INDEX], dataSize.Width, dataSize.Height);

                float[] trackBotTextureData = GetTransSegmentData(track, simsTrack, dataSize, trackWidth, relativeStart, relativeEnd, defectSizeY, SegmentDataSource.Bottom);
                GenerateMipTextures(trackBotTextureData, scan, scanLayers[BOTTOM_LAYER_INDEX], dataSize.Width, dataSize.Height);

                float[] trackCombinedTextureData = GetTransSegmentData(track, simsTrack, dataSize, trackWidth, relativeStart, relativeEnd, defectSizeY, SegmentDataSource.TopAndBottom);
                GenerateMipTextures(trackCombinedTextureData, scan, scanLayers[TOP_BOTTOM_LAYER_INDEX], dataSize.Width, dataSize.Height);

                using (new ScanController())
                {
                    TrackDataSet dataSet = new TrackDataSet()
                    {
                        ScanId = scan.Id,
                        StartX = relativeStart,
                        ScannedLength = relativeEnd - relativeStart,
                        FileId = scan.FileId
                    };
                    track.Segments.Add(dataSet);
                }

                // Segment numbers are 1-based within each track.
                segmentIndex++;
            }
        }

        /// <summary>
        /// Splits a sorted track into segments, each running from one NotsArr entry's Ends to the
        /// next entry's Start, with the last one running to the track length. Each segment gets its
        /// own Scan, textures and TrackDataSet.
        /// </summary>
        private void CreateTrackSegments(Plate plate, Track track, int trackIndex, int trackWidth, FloormapVS.DataStruct.Track simsTrack)
        {
            int segmentIndex = 1;

            if (simsTrack.NotsArr == null ||
                simsTrack.DefectArr == null)
            {
                return;
            }

            for (int notsIndex = 0; notsIndex < simsTrack.NotsArr.Length; notsIndex++)
            {
                int relativeStart = simsTrack.NotsArr[notsIndex].Ends;
                // The offset is measured from the first entry's Ends, which is where the track's
                // Position starts. With Ends 100 and 600, the next Start at 500 and a track length
                // of 1500, the segments are 100–500 at offset 0 and 600–1500 at offset 500.
                int relativeOffset = relativeStart - simsTrack.NotsArr[0].Ends;

                int relativeEnd;
                if (notsIndex == simsTrack.NotsArr.Length - 1)
                {
                    // Last element.  Just go to the end of the track
                    relativeEnd = simsTrack.Length;
                }
                else
                {
                    relativeEnd = simsTrack.NotsArr[notsIndex + 1].Start;
                }

                int segmentLength = Math.Abs(relativeEnd - relativeStart) + 1;

                // A segment longer than the whole track is skipped, and segmentIndex does not
                // advance, so the numbering stays consecutive.
                if (segmentLength <= simsTrack.Length)
                {
                    float defectSizeY = Common.CommonAtt.MachineUsed == Common.MachineType.VS1 ? 15 : Common.CommonAtt.DefectLengthinMM_3D;
                    int defectSize = Common.CommonAtt.MachineUsed == Common.MachineType.VS1 ? 16 : (64 / Common.CommonAtt.NumberOfChannelsToConsume);
                    int dataHeight = (int)Math.Ceiling((double)(segmentLength / defectSizeY));
                    // For VS2, we have to split it into 64 vertical segments.
                    Size dataSize = new Size(defectSize, dataHeight + 1);
                    Size segmentSize = new Size(trackWidth, segmentLength);

                    ScanLayer[] scanLayers;
                    Scan scan = CreateScanAndLayers(plate, trackIndex, segmentIndex, dataSize, segmentSize, out scanLayers);

                    float[] trackTopTextureData = GetSegmentData(track, simsTrack, dataSize, trackWidth, relativeStart, relativeEnd, defectSizeY, SegmentDataSource.Top);
                    GenerateMipTextures(trackTopTextureData, scan, scanLayers[TOP_LAYER_INDEX], dataSize.Width, dataSize.Height);

                    float[] trackBotTextureData = GetSegmentData(track, simsTrack, dataSize, trackWidth, relativeStart, relativeEnd, defectSizeY, SegmentDataSource.Bottom);
                    GenerateMipTextures(trackBotTextureData, scan, scanLayers[BOTTOM_LAYER_INDEX], dataSize.Width, dataSize.Height);

                    float[] trackCombinedTextureData = GetSegmentData(track, simsTrack, dataSize, trackWidth, relativeStart, relativeEnd, defectSizeY, SegmentDataSource.TopAndBottom);
                    GenerateMipTextures(trackCombinedTextureData, scan, scanLayers[TOP_BOTTOM_LAYER_INDEX], dataSize.Width, dataSize.Height);

                    using (new ScanController())
                    {
                        TrackDataSet dataSet = new TrackDataSet()
                        {
                            ScanId = scan.Id,
                            StartX = (int)relativeOffset,
                            ScannedLength = relativeEnd - relativeStart,
                            FileId = scan.FileId
                        };
                        track.Segments.Add(dataSet);
                    }

                    segmentIndex++;
                }
            }
        }

        /// <summary>
        /// Makes one Scan with a new FileId and registers it both with the controller and in
        /// ImportedScans. It then creates three layers numbered 1 to 3 that reference scan.Id,
        /// which is read only after AddScan has run.
        /// </summary>
        private Scan CreateScanAndLayers(Plate plate, int trackIndex, int segmentIndex, Size dataSize, Size segmentSize, out ScanLayer[] scanLayers)
        {
            using (ScanController controller = new ScanController())
            {
                string scanName = GetScanName(plate, trackIndex, segmentIndex);

                Scan scan = new Scan()
                {
                    FileId = Guid.NewGuid(),
                    InspectionId = this.targetLayout.InspectionId,
                    SourceType = "CSCAN",
                    Name = scanName,
                    LastWriteTime = DateTime.Now,
                    DeviceId = 9997, // the SIMS tank importer's device
                    DataWidth = dataSize.Width,
                    DataHeight = dataSize.Height,
                    Width = segmentSize.Width,
                    Height = segmentSize.Height
                };
               
                controller.AddScan(scan);
                this.ImportedScans.Add(scan);
                WriteImportMessage("Importing \"{0}\"", scan.Name);

                ScanLayer topLayer = new ScanLayer()
                {
                    LayerNumber = 1,
                    GateName = "SIMS MFL - Top",
                    ScanId = scan.Id,
                    ScanFileId = scan.FileId,
                    GateType = (int)ZENRITIX.Data.MeasurementDataType.Percentage_Loss
                };
                ScanLayer bottomLayer = new ScanLayer()
                {
                    LayerNumber = 2,
                    GateName = "SIMS MFL - Bottom",
                    ScanId = scan.Id,
                    ScanFileId = scan.FileId,
                    GateType = (int)ZENRITIX.Data.MeasurementDataType.Percentage_Loss
                };
                ScanLayer combinedLayer = new ScanLayer()
                {
                    LayerNumber = 3,
                    GateName = "SIMS MFL - TopBottom",
                    ScanId = scan.Id,
                    ScanFileId = scan.FileId,
                    GateType = (int)ZENRITIX.Data.MeasurementDataType.Percentage_Loss
                };

                controller.AddScanLayer(topLayer);
                controller.AddScanLayer(bottomLayer);
                controller.AddScanLayer(combinedLayer);

                // This order matches TOP_LAYER_INDEX, BOTTOM_LAYER_INDEX and
                // TOP_BOTTOM_LAYER_INDEX.
                scanLayers = new ScanLayer[] { topLayer, bottomLayer, combinedLayer };
                return scan;
            }
        }

        /// <summary>
        /// The text always goes through String.Format, so literal braces in a message must be
        /// doubled.
        /// </summary>
        private void WriteImportMessage(string format, params object[] args)
        {
            ServiceManager.GetService<IEventAggregator>().GetEvent<ProgressMessageEvent>()
                .Publish(new ProgressMessageEventArgs(String.Format(format, args), ProgressMessageType.Information));
        }
        private void WriteImportError(string format, params object[] args)
        {
            ServiceManager.GetService<IEventAggregator>().GetEvent<ProgressMessageEvent>()
                .Publish(new ProgressMessageEventArgs(String.Format(format, args), ProgressMessageType.Error));
        }

        private void WriteTextureToFile(Scan scan, ScanLayer scanLayer, int mipLevel, Texture2DBase texture)
        {
            // The file name is FileId, gate name and mip level, such as "{id}_SIMS MFL -
            // Top_0.zenritix". Gate names therefore bring spaces into the file name.
            string zipScanDataPath = string.Format(@"{0}\{1}_{2}_{3}.zenritix", dataFolderPath, scan.FileId, scanLayer.GateName, mipLevel);

            // The float values are read back from the texture and written through zipWriter with
            // its dimensions.
            float[] data = texture.GetData<float>();
            zipWriter.Write(data, texture.Width, texture.Height, zipScanDataPath);
        }

        /// <summary>
        /// Writes the full texture as level 0, then three more levels, each made by GenerateDataMip
        /// from the one before. That is four files per layer and twelve per scan. Each source
        /// texture is disposed once its successor exists, and the last one is disposed at the end.
        /// </summary>
        private void GenerateMipTextures(float[] textureData, Scan scan, ScanLayer scanLayer, int dataWidth, int dataHeight)
        {
            // A single-channel 32-bit float texture with one value per data cell, laid out as
            // dataWidth columns by dataHeight rows.
            Texture2DBase texture = SharpDX.Toolkit.Graphics.Texture2D.New(mipRenderer.GraphicsDevice, dataWidth, dataHeight, SharpDX.Toolkit.Graphics.PixelFormat.R32.Float, TextureFlags.ShaderResource, 1, ResourceUsage.Default);
            texture.SetData(textureData);

            WriteTextureToFile(scan, scanLayer, 0, texture);

            for (int mipLevel = 0; mipLevel < 3; mipLevel++)
            {
                var mipTexture = mipRenderer.GenerateDataMip(texture, 1);
                texture.Dispose();
                WriteTextureToFile(scan, scanLayer, mipLevel + 1, mipTexture);

                texture = mipTexture;
            }

            texture.Dispose();
        }

        /// <summary>
        /// Produces names such as "Row:2 Plate:7 Track:3 Seg:1" or "Annular:4 Track:0 Seg:2". It
        /// throws for any other plate type.
        /// </summary>
        private string GetScanName(Plate plate, int trackIndex, int segmentIndex)
        {
            RectangularPlate rectangularPlate = plate as RectangularPlate;
            if (rectangularPlate != null)
            {
                return string.Format("Row:{0} Plate:{1} Track:{2} Seg:{3}", rectangularPlate.Row, rectangularPlate.PlateNum, trackIndex, segmentIndex);
            }

            AnnularPlate annularPlate = plate as AnnularPlate;
            if (annularPlate != null)
            {
                return string.Format("Annular:{0} Track:{1} Seg:{2}", annularPlate.PlateNum, trackIndex, segmentIndex);
            }
            throw new Exception("Unhandled plate type");
        }

        /// <summary>
        /// Builds a row-major grid holding the largest loss per cell. The row comes from the
        /// distance into the segment divided by defectSizeY, and the column is Width minus Channel.
        /// On VS1, Distance 145 with start 100 gives row 3, Channel 5 gives column 11, so k = 3·16
        /// + 11 = 59.
        /// </summary>
        private float[] GetSegmentData(Track track, FloormapVS.DataStruct.Track simsTrack, Size dataSize, int trackWidth, int relativeStart, int relativeEnd, float defectSizeY, SegmentDataSource segmentDataSource)
        {
            float[] data = new float[dataSize.Width * dataSize.Height];
            for (int defectIndex = 0; defectIndex < simsTrack.DefectArr.Length; defectIndex++)
            {
                FloormapVS.DataStruct.Defect def = simsTrack.DefectArr[defectIndex];
                
                if ((segmentDataSource == SegmentDataSource.TopAndBottom) ||
                    (def.TopOrBottom == 0 && segmentDataSource == SegmentDataSource.Top) ||
                    (def.TopOrBottom == 100 && segmentDataSource == SegmentDataSource.Bottom))
                {
                    // Both bounds are inclusive.
                    if (def.Distance >= relativeStart && def.Distance <= relativeEnd)
                    {
                        Point dataPoint = new Point((int)((def.Distance - relativeStart) / defectSizeY), dataSize.Width - def.Channel);
                        int k = dataPoint.X * dataSize.Width + dataPoint.Y;
                        // Cells start at 0, so only positive losses are recorded, and the largest
                        // one wins.
                        if (def.Loss > data[k])
                        {
                            data[k] = def.Loss;
                        }
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// Uses the same grid layout as GetSegmentData, with Distance compared against the start
        /// and end values exactly as passed in.
        /// </summary>
        private float[] GetTransSegmentData(Track track, Trans simsTrack, Size dataSize, int trackWidth, int start, int end, float defectSizeY, SegmentDataSource segmentDataSource)
        {
            float[] data = new float[dataSize.Width * dataSize.Height];
            for (int defectIndex = 0; defectIndex < simsTrack.DefectArr.Length; defectIndex++)
            {
                TransDefect def = simsTrack.DefectArr[defectIndex];

                if ((segmentDataSource == SegmentDataSource.TopAndBottom) ||
                    (def.TopOrBottom == 0 && segmentDataSource == SegmentDataSource.Top) ||
                    (def.TopOrBottom == 100 && segmentDataSource == SegmentDataSource.Bottom))
                {
                    if (def.Distance >= start && def.Distance <= end)
                    {
                        Point dataPoint = new Point((int)((def.Distance - start) / defectSizeY), dataSize.Width - def.Channel);
                        int k = dataPoint.X * dataSize.Width + dataPoint.Y;
                        if (def.Loss > data[k])
                        {
                            data[k] = def.Loss;
                        }
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// Width comes from PlateWidth and height from PlateLength. Only "H" gives Horizontal and
        /// only "Raster" gives Raster; any other value falls back to Vertical or Parallel. A
        /// TankDatum outside the four codes leaves Reference unchanged.
        /// </summary>
        private void SetRectangularPlateData(RectangularPlate plate, FloormapVS.DataStruct.Plate simsPlate, int rowNum, int plateNum)
        {
            plate.Row = rowNum;
            plate.PlateNum = plateNum;
            plate.size = new SizeF((float)simsPlate.PlateWidth, (float)simsPlate.PlateLength);
            plate.Orientation = simsPlate.PlateOrientation == "H" ? Plate.PlateOrientation.Horizontal : Plate.PlateOrientation.Vertical;
            plate.Mode = simsPlate.ScanMethod == "Raster" ? Plate.ScanMode.Raster : Plate.ScanMode.Parallel;

            switch (simsPlate.TankDatum)
            {
                case "BR":
                    plate.Reference = Plate.PlateReference.BottomRight;
                    break;
                case "TR":
                    plate.Reference = Plate.PlateReference.TopRight;
                    break;
                case "BL":
                    plate.Reference = Plate.PlateReference.BottomLeft;
                    break;
                case "TL":
                    plate.Reference = Plate.PlateReference.TopLeft;
                    break;
            }
        }
    }
}
