/*
 * Stores inspected tanks on disk, loads them back and exports their plates as reporting files. A
 * tank is saved as XML at BaseLocation/<tank name>/<tank name>.fm3insp. Each plate is a binary
 * file at Plates/<plate name>/<plate name> plus a type extension, with its tracks and prove-up XML
 * files beside it. Loading walks that folder layout, picks the plate type from the file extension
 * and takes row and plate numbers from the file name. Export renders the tank through a string
 * template, then pushes each plate's top and bottom report data onto the bounded static
 * ConvertFileQueue. ExportFileQueue2Queue, running alongside, writes those items to files, and an
 * optional status form on its own thread shows progress.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Linq;
using Antlr4.StringTemplate;
using System.Threading;
using NLog;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using MilaBex.FileFormats.ReportingTank;
using static MilaBex.SignalProcessing.FilterSandbox;


namespace MilaBex.FileFormats.FMTank
{

    public class TankFileHelper
    {

        /// <summary>
        /// Captures the plate number from an annular file name: for "A12.fm3annular" group 1 is
        /// "12", which LoadPlate&lt;T&gt; parses into PlateNum.
        /// </summary>
        private static Regex _AnnularRegEx = new Regex(@"A(\d+).*.fm3annular", RegexOptions.Compiled);


        /// <summary>
        /// Captures row and plate number from a rectangular file name: "R3-P7.fm3rectangular" gives
        /// groups "3" and "7", which LoadPlate&lt;T&gt; parses into Row and PlateNum.
        /// </summary>
        private static Regex _RectangularRegEx = new Regex(@"R(\d+)-P(\d+).*.fm3rectangular", RegexOptions.Compiled);


        /// <summary>
        /// Same row and plate pattern as the rectangular one, applied to sketched plate file names.
        /// </summary>
        private static Regex _SketchedRegEx = new Regex(@"R(\d+)-P(\d+).*.fm3sketched", RegexOptions.Compiled);

        // Constant used for the filextensions
        public const string FileExtTank = ".fm3insp";

        public const string FileExtAnnular = ".fm3annular";

        public const string FileExtRectangular = ".fm3rectangular";

        public const string FileExtSketch = ".fm3sketched";

        public const string FileExtCalibration = ".fm3cal";

        public const string FileExtFreeCalibration = ".fm3cal.freescan";

        public const string FileExtConfiguration = ".fm3conf";

        public const string FileExtTrack = ".fm3track";

        public const string FileExtProveUp = ".fm3proveup";

        /// <summary>
        /// Status form shown during export; it is created on the status thread inside StartStatus
        /// and cleared by StopStatusThread, so every use checks it for null first.
        /// </summary>
        private static Forms.Status status;

        /// <summary>
        /// Thread running the modal status form; at most one is kept, and StartStatusThread stops
        /// the previous one before replacing it.
        /// </summary>
        private static Thread statusThread = null;


        /// <summary>
        /// Returns obj as T, or null when obj is null or not a T.
        /// </summary>
        private static T CastAs<T>(object obj) where T : class, new()
        {
            return obj as T;
        }

        /// <summary>
        /// Used to get the filename to save to.
        /// </summary>
        /// <param name="tank">Tank which belongs to the tfile we should save to.</param>
        /// <param name="plate">Plate we should save.</param>
        /// <returns></returns>
        public static string GetPlateFileName(string BaseLocation, Tank tank, Plate plate)
        {
            // Layout is PlateDir/PlateName/PlateName plus the type extension, the same path
            // SavePlate writes to; e.g. plate "R3-P7" gives .../Plates/R3-P7/R3-P7.fm3rectangular.
            string path = Path.Combine(GetPlateDir(BaseLocation, tank), plate.Name, plate.Name);

            // Type tests run in this order and the first match picks the extension; a plate of
            // none of these types gets a path with no extension.
            if (plate is AnnularPlate) path += FileExtAnnular;

            else if (plate is SketchPlate) path += FileExtSketch;

            else if (plate is RectangularPlate)
            {
                path += FileExtRectangular;
            }

            return path;
        }

        /// <summary>
        /// Gets all available plates (with tracks) found.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns></returns>
        private static List<string> GetAllPlates(DirectoryInfo source)
        {
            List<string> returnfiles = new List<string>();
            string filename;
            foreach (DirectoryInfo d in source.GetDirectories())
            {
                // Only immediate subfolders are examined, and only a file named after its folder
                // counts; one folder can yield up to three paths if files of several plate types
                // sit there.
                filename = Path.Combine(d.FullName, d.Name);
                
                // checks if file exists and then adds it to the list acording te the filetypes of their extention
                if (File.Exists(filename + FileExtAnnular)) returnfiles.Add(filename + FileExtAnnular);

                if (File.Exists(filename + FileExtRectangular)) returnfiles.Add(filename + FileExtRectangular);

                if (File.Exists(filename + FileExtSketch)) returnfiles.Add(filename + FileExtSketch);
            }

            return returnfiles;
        }

        /// <summary>
        /// Loads every plate found by GetAllPlates under the tank's Plates folder below
        /// BaseLocation, choosing the generic loader by extension. Any exception while loading one
        /// plate is caught and that plate is left out, so the result can be shorter than the number
        /// of files found.
        /// </summary>
        public static List<Plate> LoadAllPlates(string BaseLocation, Tank tank, bool loadTracks)
        {
            List<Plate> plates = new List<Plate>();
            List<string> pla = TankFileHelper.GetAllPlates(new DirectoryInfo(Path.Combine(GetTankDir(BaseLocation, tank), "Plates")));

            foreach (string s in pla)
            {
                Plate tempPlate = new Plate();
                try
                {
                    if (s.EndsWith(FileExtAnnular)) tempPlate = TankFileHelper.LoadPlate<AnnularPlate>(s, loadTracks);

                    else if (s.EndsWith(FileExtRectangular)) tempPlate = TankFileHelper.LoadPlate<RectangularPlate>(s, loadTracks);

                    else if (s.EndsWith(FileExtSketch)) tempPlate = TankFileHelper.LoadPlate<SketchPlate>(s, loadTracks);

                    plates.Add(tempPlate);
                }
                catch (Exception)
                {
                }
            }
            return plates;
        }

        /// <summary>
        /// Loads all plates of the tank without their track data
        /// </summary>
        /// <param name="BaseLocation">Base location</param>
        /// <param name="tank">The tank.</param>
        /// <returns></returns>
        public static List<Plate> LoadAllPlatesWithoutTracks(string BaseLocation, Tank tank)
        {
            return LoadAllPlates(BaseLocation, tank, false);
        }

        /// <summary>
        /// Loads all plates and its track data from disk
        /// </summary>
        /// <param name="BaseLocation">Base location</param>
        /// <param name="tank">The tank.</param>
        /// <returns></returns>
        public static List<Plate> LoadAllPlatesWithTracks(string BaseLocation, Tank tank)
        {
            return LoadAllPlates(BaseLocation, tank, true);
        }

        /// <summary>
        /// Used to retrieve plate directory.
        /// </summary>
        /// <param name="tank">The tank.</param>
        /// <returns></returns>
        public static string GetPlateDir(string BaseLocation, Tank tank)
        {
            // Used when BaseLocation is known; GetPlateDir(Tank) derives the same folder from
            // FileLocation once SaveTank or LoadEmptyTank has set it.
            return Path.Combine(GetTankDir(BaseLocation, tank), "Plates");
        }

        /// <summary>
        /// Used to retrieve the tank directory.
        /// </summary>
        /// <param name="tank">The tank.</param>
        /// <returns></returns>
        public static string GetTankDir(string BaseLocation, Tank tank)
        {
            return Path.Combine(BaseLocation, tank.GetName());
        }

        /// <summary>
        /// Deletes the specified directory with all its files and subdirectories.
        /// </summary>
        /// <param name="target_dir">Directory to delete.</param>
        public static void DeleteDirectory(string target_dir)
        {
            // Both lists are taken before anything is deleted, so the loops work on a fixed
            // snapshot of the directory.
            string[] files = Directory.GetFiles(target_dir);

            string[] dirs = Directory.GetDirectories(target_dir);

            foreach (string file in files)
            {
                // Clearing attributes first lets File.Delete remove read-only files, which it
                // otherwise refuses.
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }

            // Every subdirectory is deleted recursively
            foreach (string dir in dirs)
            {
                DeleteDirectory(dir);
            }

            // Delete the specified directory.
            Directory.Delete(target_dir, false);
        }

        /// <summary>
        /// Used to retrieve plate directory.
        /// </summary>
        /// <param name="tank">The tank.</param>
        /// <returns></returns>
        public static string GetPlateDir(Tank tank)
        {
            // Needs FileLocation to point at the tank file inside the tank folder, as SaveTank and
            // LoadEmptyTank set it.
            return Path.Combine(Path.GetDirectoryName(tank.FileLocation), "Plates");
        }

        /// <summary>
        /// Saves a Tank object to its directory below the base location
        /// </summary>
        /// <param name="BaseLocation">Base location</param>
        public static void SaveTank(string BaseLocation, Tank tank, bool mfli)
        {
            // The current calibration index is kept in a separate slot per mode, the freescan slot
            // when mfli is true, so GetLastCalibration can restore the matching one on load.
            if (mfli)
                tank.FreescanSelectedCalibration = tank.CurrentlySelectedCalibration;
            else
                tank.NormalSelectedCalibration = tank.CurrentlySelectedCalibration;

            // Only the base folder must already exist; the tank folder below it is created on
            // demand.
            if (!Directory.Exists(BaseLocation))
                throw new Exception(BaseLocation + "does not exist");

            // The tank file path is BaseLocation/Name/Name, and the .fm3insp extension is appended
            // when writing.
            var targetFile = Path.Combine(GetTankDir(BaseLocation, tank), tank.GetName());

            Directory.CreateDirectory(GetTankDir(BaseLocation, tank));

            XmlGeneric.SaveToXml(targetFile + FileExtTank, tank);

            // Set only after the write succeeded, so GetPlateDir(Tank) and the loaders find the
            // Plates folder next to this file.
            tank.FileLocation = targetFile + FileExtTank;
        }

        /// <summary>
        /// Writes the tank XML first and then every plate in tank.Plates; an exception in SaveTank
        /// stops before any plate is written.
        /// </summary>
        public static void SaveFullTank(string BaseLocation, Tank tank, bool mfli)
        {
            SaveTank(BaseLocation, tank, mfli);
            SavePlates(BaseLocation, tank);
        }


        /// <summary>
        /// Saves the supplied plate
        /// </summary>
        /// <param name="tank">Tank which the plate belongs to</param>
        /// <param name="plate">Plate to save</param>
        public static void SavePlate(string baseLocation, Tank tank, Plate plate, Devices.MFL.MFLCalibrationPeaks[] sets)
        {
            // Defect extremes are recalculated from the calibration peak sets before the plate is
            // serialized, so the stored values match the supplied calibration.
            plate.CalculateMaxDefect(sets);

            plate.CalculateMinDefect(sets);

            TankFileHelper.SavePlate(baseLocation, tank, plate);
        }

        // saves the plate depending on the type of plate. {Annular, Rectangular, Sketch}
        public static void SavePlate(string BaseLocation, Tank tank, Plate plate)
        {
            // Coverage is recomputed on every save so the serialized plate carries the current
            // value.
            plate.CalculateCovered();

            var plateFilename = Path.Combine(TankFileHelper.GetPlateDir(BaseLocation, tank), plate.Name);

            if (!Directory.Exists(TankFileHelper.GetPlateDir(BaseLocation, tank)))
                Directory.CreateDirectory(TankFileHelper.GetPlateDir(BaseLocation, tank));

            // Path.GetExtension returns an empty string when the name has no dot, so for "R3-P7"
            // nothing is stripped; a name such as "A1.x" would lose ".x" and be stored under
            // folder "A1".
            var fileextension = Path.GetExtension(plateFilename);

            if (fileextension != null)
            {
                var plateFilenameWithoutExtension = plateFilename.Substring(0, plateFilename.Length - fileextension.Length);

                // For name "R3-P7" the plate folder is .../Plates/R3-P7 and this base path is
                // .../Plates/R3-P7/R3-P7; the plate file and SaveTracks both use this base, which
                // LoadPlate<T> rebuilds by stripping the extension.
                var plateFilenameFullName = Path.Combine(plateFilenameWithoutExtension, Path.GetFileName(plateFilenameWithoutExtension));
                
                // Type tests run annular, sketch, rectangular, and the first match decides both
                // the extension and the serialized type; a plate of none of these types skips
                // straight to the prove-up loop.
                if (plate is AnnularPlate)
                {
                    var fileName = plateFilenameFullName + TankFileHelper.FileExtAnnular;

                    if (!Directory.Exists(plateFilenameWithoutExtension))
                        Directory.CreateDirectory(plateFilenameWithoutExtension);

                    BinarySerialize.Save<AnnularPlate>(fileName, (AnnularPlate)plate);

                    plate.SaveTracks(plateFilenameFullName);
                }

                else if (plate is SketchPlate)
                {
                    var fileName = plateFilenameFullName + TankFileHelper.FileExtSketch;

                    if (!Directory.Exists(plateFilenameWithoutExtension))
                        Directory.CreateDirectory(plateFilenameWithoutExtension);

                    BinarySerialize.Save<SketchPlate>(fileName, (SketchPlate)plate);

                    plate.SaveTracks(plateFilenameFullName);
                }

                else if (plate is RectangularPlate)
                {
                    var fileName = plateFilenameFullName + TankFileHelper.FileExtRectangular;

                    if (!Directory.Exists(plateFilenameWithoutExtension))
                        Directory.CreateDirectory(plateFilenameWithoutExtension);

                    BinarySerialize.Save<RectangularPlate>(fileName, (RectangularPlate)plate);

                    plate.SaveTracks(plateFilenameFullName);
                }

                // saving the prove ups
                foreach (var proveup in plate.ProveUps)
                {
                    // Each prove-up is written to ProveUp_<Number>.fm3proveup in the plate folder,
                    // so two prove-ups with the same Number end up in one file; LoadPlate<T> reads
                    // back every such file in that folder.
                    ProveUp.XmlSerializer(Path.Combine(plateFilenameWithoutExtension, "ProveUp_" + proveup.Number + TankFileHelper.FileExtProveUp), proveup);
                }
            }
        }

        public static void SavePlates(string BaseLocation, Tank tank)
        {
            // The Plates folder is created up front even when the tank has no plates.
            var platesdir = GetPlateDir(BaseLocation, tank);

            if (!Directory.Exists(platesdir))
            {
                Directory.CreateDirectory(platesdir);
            }
            // Plates are saved one at a time in list order; an exception stops the loop and leaves
            // later plates unsaved.
            for (int i = 0; i < tank.Plates.Count; i++)
            {
                var plate = tank.Plates[i];
                SavePlate(BaseLocation, tank, plate);
            }
        }

        /// <summary>
        /// Renders the tank to tank.ivs, then reloads every plate from the files under the tank's
        /// Plates folder, not from tank.Plates, and queues its top and bottom report data for the
        /// converter. CompleteAdding is called on both the normal return and the failed-load
        /// return, which lets ExportFileQueue2Queue finish; afterwards the static queue accepts
        /// nothing, and any later Add on it throws InvalidOperationException.
        /// </summary>
        public static void ExportToReporting(string outputFolder, Tank tank, string baseFolder, bool ShowFeedback)
        {
            if (ShowFeedback)
            {
                StartStatusThread();
            }

            string sTagTemplate;
            TemplateGroup tagTemplateGroup;

            // The group file fm3export.stg is read whole into a string and parsed as a
            // StringTemplate group, whose template "IVS" receives the tank as attribute "tank".
            StreamReader stagtemplatestream = new StreamReader(Templates.TemplateFiles.GetTemplate("fm3export.stg"));
            sTagTemplate = stagtemplatestream.ReadToEnd();
            stagtemplatestream.Dispose();

            tagTemplateGroup = new TemplateGroupString(sTagTemplate);
            Template tagtemplate = tagTemplateGroup.GetInstanceOf("IVS");

            // Add tank
            tagtemplate.Add("tank", tank);

            // Save TAG-file
            StreamWriter sw = new StreamWriter(outputFolder + @"\tank.ivs");
            sw.WriteLine(tagtemplate.Render());
            sw.Close();

            // Each entry pairs a plate file's full path with its plate type, found through
            // tank.FileLocation rather than BaseLocation.
            var plates = GetPlateListFromFiles(tank);
            var plateCount = plates.Count;

            if (status != null)
            {
                status.SetUpperStatus("Conversion process 2/2 : Converting plate files in " + outputFolder);
                // Each plate yields two queue items, top and bottom, and the converter raises
                // progress by one per written item; e.g. 4 plates give a maximum of 8.
                status.SetProgressMaximum(plateCount * 2);
            }

            foreach (var plate in plates)
            {
                Plate p = LoadPlate(plate.Key, plate.Value, true);
                // A plate that fails to load ends the whole export: the queue is closed so the
                // converter can finish the items already queued, and the remaining plates are not
                // exported.
                if (p == null)
                {
                    Console.WriteLine("Error loading plate {0}!", plate.Key);
                    ConvertFileQueue.CompleteAdding();
                    return;
                }

                ExportSinglePlate(outputFolder, p, tank);
            }
            ConvertFileQueue.CompleteAdding();
        }

        /// <summary>
        /// Builds the output name from the plate name plus "top" or "bot" and queues the
        /// conversion. For example, R3P7.FM3 with the TOP set gives outputFolder\R3P7.FM3top. Any
        /// other FilteredSet value leaves both names empty.
        /// </summary>
        private static void ExportPlateDataSet(string outputFolder, Plate plate, Tank tank, MilaBex.SignalProcessing.FilterSandbox.FilteredSet dataset)
        {
            string datasetNameShort = "";
            string datasetNameLong = string.Empty;
            string plateName = ExportPlateFileName(plate);

            switch (dataset)
            {
                case FilteredSet.TOP:
                    datasetNameShort = "top";
                    datasetNameLong = "Top surface information";
                    break;
                case FilteredSet.BOTTOM:
                    datasetNameShort = "bot";
                    datasetNameLong = "Bottom surface information";
                    break;
            }

            if (status != null)
            {
                status.SetUpperStatus("Processing " + plateName + " : " + datasetNameLong);
            }

            ExportPlateToQueue(outputFolder + "\\" + plateName + datasetNameShort, plate, dataset, tank);
            
        }

        /// <summary>
        /// Queues the top set before the bottom set, so each plate adds two items to
        /// ConvertFileQueue, and Add may block while the bounded queue is full.
        /// </summary>
        public static void ExportSinglePlate (string outputFolder, Plate plate, Tank tank)
        {
            ExportPlateDataSet(outputFolder, plate, tank, MilaBex.SignalProcessing.FilterSandbox.FilteredSet.TOP);
            ExportPlateDataSet(outputFolder, plate, tank, MilaBex.SignalProcessing.FilterSandbox.FilteredSet.BOTTOM);
        }


        /// <summary>
        /// Rectangular plates map to R&lt;Row&gt;P&lt;PlateNum&gt;.FM3 (row 3, plate 7 gives
        /// R3P7.FM3) and annular ones to A&lt;PlateNum&gt;.FM3A (plate 12 gives A12.FM3A); any
        /// other plate type gets an empty name.
        /// </summary>
        private static string ExportPlateFileName(Plate plate)
        {
            if (plate is RectangularPlate)
            {
                var p = plate as RectangularPlate;
                return string.Format("R{0}P{1}.FM3", p.Row, p.PlateNum);
            }

            else
                if (plate is AnnularPlate)
                {
                    var p = plate as AnnularPlate;
                    return string.Format("A{0}.FM3A", p.PlateNum);
                }

            return string.Empty;
        }

        /// <summary>
        /// Writes the report for one data set straight to the given stream on the calling thread
        /// instead of going through the queue. Disposing the StreamWriter also closes the supplied
        /// stream. Annular plates use half the tank diameter as radius along with the tank overlap;
        /// with no tank, radius 0 and the plate's own overlap are used. Plates of neither type
        /// produce no output.
        /// </summary>
        public static void ExportToReportingPlate(Stream stream, Plate plate, MilaBex.SignalProcessing.FilterSandbox.FilteredSet dataSet, Tank tank)
        {
            Stopwatch _test = new Stopwatch();
            _test.Start();

            using (StreamWriter sw = new StreamWriter(stream))
            {
                _test.Restart();

                if (plate is RectangularPlate)
                {
                    RectangularReportPlate rp = new RectangularReportPlate(plate as RectangularPlate, dataSet, tank.Overlap);


                    _test.Restart();
                    rp.ToString(sw);
                }
                else
                    if (plate is AnnularPlate)
                    {
                        AnnularReportPlate ap;

                        if (tank != null)
                        {
                            ap = new AnnularReportPlate(plate as AnnularPlate, dataSet, tank.Diameter / 2d, tank.Overlap);
                        }
                        else
                        {
                            ap = new AnnularReportPlate(plate as AnnularPlate, dataSet, 0, plate.Overlap);
                        }

                        _test.Restart();
                        ap.ToString(sw);
                    }
            }
        }

        /// <summary>
        /// Builds the report object for one data set and adds it to ConvertFileQueue with its
        /// target file name; the file itself is written later by ExportFileQueue2Queue. The annular
        /// case falls back to radius 0 and the plate's own overlap when tank is null. A plate of
        /// neither handled type is only logged to the console, and nothing is queued for it.
        /// </summary>
        public static void ExportPlateToQueue(string fileName, Plate plate, MilaBex.SignalProcessing.FilterSandbox.FilteredSet dataSet, Tank tank)
        {
            Stopwatch _test = new Stopwatch();
            _test.Start();

            _test.Restart();

            ReportPlate rp = null;

            if (plate is RectangularPlate)
            {
                rp = new RectangularReportPlate(plate as RectangularPlate, dataSet, tank.Overlap);

                _test.Restart();
            }
            else
                if (plate is AnnularPlate)
                {
                    if (tank != null)
                    {
                        rp = new AnnularReportPlate(plate as AnnularPlate, dataSet, tank.Diameter / 2d, tank.Overlap);
                    }
                    else
                    {
                        rp = new AnnularReportPlate(plate as AnnularPlate, dataSet, 0, plate.Overlap);
                    }

                    _test.Restart();
                }

            if (rp != null)
            {
                FileConvertQueueItem newItem = new FileConvertQueueItem(rp, fileName);
                // Add blocks while five items are waiting, so the consumer must be draining the
                // queue concurrently for this call to return.
                ConvertFileQueue.Add(newItem);
                Console.WriteLine("({0}) {1} {2}", Thread.CurrentThread.Name, ConvertFileQueue.Count, newItem.FileName);
            }
            else
            {
                Console.WriteLine("({0}) {1} {2} error {3} ", Thread.CurrentThread.Name, ConvertFileQueue.Count, fileName, dataSet);
            }
        }

        /// <summary>
        /// Consumer side of ConvertFileQueue: takes each queued report plate, writes it to its file
        /// name through a 131072-byte buffer and advances the status progress by one per file. The
        /// loop ends once IsCompleted is true, which needs CompleteAdding to have been called and
        /// the queue to be empty. When the queue is empty, TryTake returns false at once and the
        /// loop checks again.
        /// </summary>
        public static void ExportFileQueue2Queue()
        {
            string _ThreadName = "Convert ";
            try
            {
                Console.WriteLine("({0}) started", _ThreadName);

                while (!ConvertFileQueue.IsCompleted)
                {
                    FileConvertQueueItem takeItem;
                    if (ConvertFileQueue.TryTake(out takeItem))
                    {


                        if (status != null)
                        {
                            status.SetLowerStatus(string.Format("saving {0}",takeItem.FileName));
                        }


                        // FileMode.Create replaces any existing file of the same name.
                        using (FileStream stream = new FileStream(takeItem.FileName, FileMode.Create))
                        {
                            using (BufferedStream bs = new BufferedStream(stream, 131072))
                            {
                                takeItem.Plate.ToString(bs);
                                Console.WriteLine("({0}) {1} {2}", _ThreadName, ConvertFileQueue.Count, takeItem.FileName);
                            }
                        }

                        if (status != null)
                        {
                            status.IncreaseProgress(1);
                        }

                        Thread.Sleep(1);
                    }
                }
                Console.WriteLine("({0}) finished", _ThreadName);
            }
            catch (ObjectDisposedException)
            {
                Console.WriteLine("({0}) ObjectDisposed on Take()", _ThreadName);
            }
            catch (System.InvalidOperationException)
            {
                // These catches end the thread after a console message; any other exception, such
                // as an I/O error while writing, is not caught here.
                Console.WriteLine("({0}) InvalidOperation on Take()", _ThreadName);
            }
            catch (System.Threading.ThreadAbortException)
            {
                Console.WriteLine("({0}) aborted", _ThreadName);
            }
        }

        /// <summary>
        /// Reverses SaveTank's bookkeeping: copies the stored index for the mode (the freescan slot
        /// when mfli is true) into CurrentlySelectedCalibration, and leaves the current value
        /// unchanged when that slot is null.
        /// </summary>
        private static void GetLastCalibration(ref Tank tank, bool mfli)
        {
            int? cal = null;

            if (mfli)
                cal = tank.FreescanSelectedCalibration;
            else
                cal = tank.NormalSelectedCalibration;

            if (cal != null)
                tank.CurrentlySelectedCalibration = cal.Value;
        }

        /// <summary>
        /// Loads only the tank XML, without plates. A missing file throws FileNotFoundException,
        /// while a file that deserializes to null returns null. FileLocation is set to the given
        /// name so plate paths can later be derived from it.
        /// </summary>
        public static Tank LoadEmptyTank(string FileName, bool mfli)
        {
            if (File.Exists(FileName))
            {
                var tank = XmlGeneric.LoadFromFile<Tank>(FileName);
                if (tank == null)
                {
                    return null;
                }

                GetLastCalibration(ref tank, mfli);

                tank.FileLocation = FileName;
                tank.IsLoaded = true;
                // Clamps the restored index to the last calibration file: with 3 files a stored
                // index of 5 becomes 2; with no files it becomes -1.
                if (tank.CurrentlySelectedCalibration >= tank.CalibrationFile.Count())
                {
                    tank.CurrentlySelectedCalibration = tank.CalibrationFile.Count() - 1;
                }
                return tank;
            }

            throw new System.IO.FileNotFoundException();
            
        }


        /// <summary>
        /// Picks the plate file inside a plate folder, trying rectangular, then annular, then
        /// sketch, and taking the first file GetFiles returns for that pattern; returns null when
        /// none exists. DirectoryInfo.GetFiles throws DirectoryNotFoundException if the folder is
        /// absent.
        /// </summary>
        static private FileInfo GetPlateFile(string plateFolder)
        {
            var di = new DirectoryInfo(plateFolder);
            var f = di.GetFiles("*.fm3rectangular");

           
            if (f.Length > 0)
            {
                return f[0];
            }
            f = di.GetFiles("*.fm3annular");
            if (f.Length > 0)
            {
                return f[0];
            }
            f = di.GetFiles("*" + FileExtSketch);
            if (f.Length > 0)
            {
                return f[0];
            }
            return null;
        }

        static private Type GetPlateType(string file)
        {
            var fileInfo = new System.IO.FileInfo(file);

            return GetPlateType(fileInfo);
        }

        /// <summary>
        /// Maps the extension to a plate type with a case-sensitive comparison, so "X.FM3ANNULAR"
        /// yields null; FileInfo.Extension is only the part from the last dot, e.g. ".fm3annular".
        /// </summary>
        static private Type GetPlateType(FileInfo file)
        {
            if (file.Extension.Equals(FileExtRectangular))
            {
                return typeof(RectangularPlate);
            }

            if (file.Extension.Equals(FileExtAnnular))
            {
                return typeof(AnnularPlate);
            }

            if (file.Extension.Equals(FileExtSketch))
            {
                return typeof(SketchPlate);
            }

            return null;
        }

        /// <summary>
        /// shortPlate is a folder name below GetPlateDir(tank); returns null when that folder holds
        /// no plate file.
        /// </summary>
        public static Plate LoadPlate(string shortPlate, Tank tank, bool loadTracks)
        {
            var plateDirectory = GetPlateDir(tank);
            var plateFilename = Path.Combine(plateDirectory, shortPlate);
            var plateFolder = GetPlateFile(plateFilename);
            if (plateFolder == null)
                return null;
            
            var plateType = GetPlateType(plateFolder);
            return LoadPlate(plateFolder.FullName, plateType, loadTracks);
        }

        /// <summary>
        /// One entry per immediate subfolder of the tank's Plates folder that contains a plate
        /// file; subfolders without one are skipped, and the list follows the directory enumeration
        /// order.
        /// </summary>
        static public List<KeyValuePair<string, Type>> GetPlateListFromFiles(Tank tank)
        {
            List<KeyValuePair<string, Type>> returnPlates = new List<KeyValuePair<string,Type>>();

            var plateDirectory = GetPlateDir(tank);
            var di = new DirectoryInfo(plateDirectory);
            foreach (DirectoryInfo d in di.GetDirectories())
            {
                FileInfo f = GetPlateFile(d.FullName);
                if (f != null)
                {
                    Type t = GetPlateType(f);
                    KeyValuePair<string, Type> k = new KeyValuePair<string, Type>(f.FullName, t);
                    returnPlates.Add(k);
                }
            }


            return returnPlates;
        }

        /// <summary>
        /// Removes files starting with the plate name from the plate folder, then the folder itself
        /// with anything left in it; returns quietly when the folder is absent.
        /// </summary>
        public static void DeletePlate(string BaseLocation, Tank tank, Plate plate)
        {
            string wildPlateCard = plate.Name + "*.*";
            string directFolder = GetPlateDir(BaseLocation,tank) + @"\\"+ plate.Name;

            if (!Directory.Exists(directFolder))
            {
                return;
            }

            string[] fileNames = Directory.GetFiles(directFolder, wildPlateCard);

            if (fileNames.Length > 0)
            {
                foreach (string f in fileNames)
                {
                    System.IO.File.Delete(f);
                }
            }

            if (Directory.Exists(directFolder))
            {
                Directory.Delete(directFolder, true);
            }
        }


        /// <summary>
        /// Checks if the given plate exists already
        /// </summary>
        /// <param name="tank">Target tank</param>
        /// <param name="plate">Plate to check existance</param>
        /// <returns>True if exists, false if not</returns>
        public static bool PlateExists(string BaseLocation, Tank tank, Plate plate)
        {
            // A null tank or plate counts as not existing rather than throwing.
            if (tank == null || plate == null)
                return false;

            return File.Exists(GetPlateFileName(BaseLocation, tank, plate));
        }

        /// <summary>
        /// Deserializes a plate of type T from the binary file and completes it from the disk
        /// layout. Returns default(T) when the file is missing and throws when the content is not a
        /// Plate. Row and PlateNum are overwritten from the file name when it matches the type's
        /// pattern, tracks load only on request, and ProveUps is always replaced by the prove-up
        /// files in the plate's folder.
        /// </summary>
        public static T LoadPlate<T>(string plate, bool loadTrackData)
        {
            if (!System.IO.File.Exists(plate))
            {
                return default(T);
            }
            var t = BinarySerialize.Load<T>(plate);

            var p = t as Plate;

            if (p == null)
            {
                throw new Exception("error casting plate from file");
            }

            var fileextension = Path.GetExtension(plate);

            if (fileextension != null)
            {
                // get plate without extension
                var basepath = plate.Substring(0, plate.Length - fileextension.Length);

                // Annular is tested first, then sketch, then rectangular, and only the first
                // matching branch applies its pattern; a file name that does not match leaves the
                // deserialized numbers untouched, while e.g. "A12.fm3annular" sets PlateNum 12.
                if (t is AnnularPlate)
                {
                    var annularPlate = t as AnnularPlate;
                    var m = TankFileHelper._AnnularRegEx.Match(Path.GetFileName(plate));
                    if (m.Success)
                    {
                        annularPlate.PlateNum = int.Parse(m.Groups[1].Value);
                    }
                }

                else if (t is SketchPlate)
                {
                    var sketchPlate = t as SketchPlate;
                    var m = _SketchedRegEx.Match(Path.GetFileName(plate));
                    if (m.Success)
                    {
                        sketchPlate.Row = int.Parse(m.Groups[1].Value);
                        sketchPlate.PlateNum = int.Parse(m.Groups[2].Value);
                    }
                }

                else if (t is RectangularPlate)
                {
                    var sketchPlate = t as RectangularPlate;
                    var m = _RectangularRegEx.Match(Path.GetFileName(plate));
                    if (m.Success)
                    {
                        sketchPlate.Row = int.Parse(m.Groups[1].Value);
                        sketchPlate.PlateNum = int.Parse(m.Groups[2].Value);
                    }
                }

                Plate plate2 = t as Plate;

                // The base path equals the one SavePlate passed to SaveTracks, e.g.
                // .../R3-P7/R3-P7, so LoadTracks reads back what SaveTracks wrote.
                if (loadTrackData)
                    plate2.LoadTracks(basepath);

                // Every .fm3proveup file in the plate's folder is read, whatever its name.
                string[] proveUps = Directory.GetFiles(new FileInfo(plate).DirectoryName,"*.fm3proveup");

                plate2.ProveUps = new List<ProveUp>();

                foreach (string plateName in proveUps)
                {
                    plate2.ProveUps.Add(ProveUp.XmlDeserializer(plateName));
                }
                // The labelling menu picks ProveUps[Number - 1]; the folder lists files in no set order.
                plate2.ProveUps.Sort((a, b) => a.Number.CompareTo(b.Number));
            }
            return t;
        }

        /// <summary>
        /// Searches the whole Plates tree, nested folders included, and loads plates without
        /// tracks, grouped annular, rectangular, sketch. Cast&lt;Plate&gt; turns the annular
        /// results into a List&lt;Plate&gt;, and AddRange accepts the other two sequences through
        /// covariance. Unlike LoadAllPlates, a plate that fails to load throws out of this method.
        /// </summary>
        public static List<Plate> LoadPlates(Tank tank)
        {
            var platedir = GetPlateDir(tank);

            // Load Annular-plates
            var axmlfiles = Directory.GetFiles(platedir, "*.fm3annular", SearchOption.AllDirectories);

            // Load Rectangular-plates
            var rxmlfiles = Directory.GetFiles(platedir, "*.fm3rectangular", SearchOption.AllDirectories);

            // Load Sketched-plates
            var sxmlfiles = Directory.GetFiles(platedir, "*.fm3sketched", SearchOption.AllDirectories);

            var plates = (axmlfiles.Select((plate) => LoadPlate<AnnularPlate>(plate, false))).Cast<Plate>().ToList();

            plates.AddRange(rxmlfiles.Select((plate) => LoadPlate<RectangularPlate>(plate, false)));

            plates.AddRange(sxmlfiles.Select((plate) => LoadPlate<SketchPlate>(plate, false)));

            return plates;
        }

        /// <summary>
        /// Needs tank.FileLocation set, since GetPlateDir(Tank) derives the Plates folder from it;
        /// replaces whatever tank.Plates held.
        /// </summary>
        public static void LoadFullTank(Tank tank)
        {
            tank.Plates = TankFileHelper.LoadPlates(tank);
            tank.IsFullyLoaded = true;
        }

        /// <summary>
        /// Loads the Tank file and all its plates
        /// </summary>
        /// <param name="FileName">Tank filename</param>
        /// <returns>Filled Tank object</returns>
        public static Tank LoadFullTank(string FileName, bool mfli)
        {
            // FileNotFoundException from LoadEmptyTank propagates; only a null deserialization
            // result returns null.
            Tank tank = LoadEmptyTank(FileName, mfli);
            if (tank == null)
                return null;

            // Load plates from the plate directory
            // Remove the *.fm3insp, and add "Plates"
            tank.Plates = TankFileHelper.LoadPlates(tank);

            tank.IsLoaded = true;
            tank.IsFullyLoaded = true;

            return tank;
        }


        /// <summary>
        /// Load plate
        /// </summary>
        /// <param name="path">Path.</param>
        /// <param name="type">Type.</param>
        public static Plate LoadPlate(string path, Type type, bool loadTracks)
        {

            // Dispatches to the generic loader for the three known types; any other Type,
            // including null from GetPlateType, returns null, which ExportToReporting treats as a
            // load failure.
            if (type == typeof(AnnularPlate))
            {
                return LoadPlate<AnnularPlate>(path, loadTracks);
            }

            if (type == typeof(RectangularPlate))
            {
                return LoadPlate<RectangularPlate>(path, loadTracks);
            }

            if (type == typeof(SketchPlate))
            {
                return LoadPlate<SketchPlate>(path, loadTracks);
            }

            return null;
        }


        /// <summary>
        /// Subroutine for showing the status form
        /// </summary>
        private static void StartStatus()
        {
            // The form is created and shown modally on this thread, so its message loop runs here;
            // the ThreadAbortException from StopStatusThread is caught so the thread ends without
            // an unhandled exception.
            status = new Forms.Status();
            try
            {
                status.ShowDialog();
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
        }

        /// <summary>
        /// Starts the status thread
        /// </summary>
        private static void StartStatusThread()
        {
            // Only one status thread is kept; an existing one is stopped first.
            if (statusThread != null)
                StopStatusThread();

            statusThread = new System.Threading.Thread(StartStatus);
            statusThread.Start();
        }

        /// <summary>
        /// Stops the status thread (in a very ugly fashion)
        /// </summary>
        public static void StopStatusThread()
        {
            if (statusThread != null)
            {
                var form = status;
                // Close must run on the form's own thread, so it is marshalled with Invoke when
                // the handle exists; the thread is then aborted and both fields cleared so the
                // next StartStatusThread starts fresh.
                if (form != null && form.IsHandleCreated && !form.IsDisposed)
                    form.Invoke(new MethodInvoker(() => { form.Close();}));
                statusThread.Abort();
                statusThread = null;
                status = null;
            }
        }

        /// <summary>
        /// Bounded to five items: ExportPlateToQueue blocks on Add while five report plates wait,
        /// which caps how many built report plates are held at once.
        /// </summary>
        public static BlockingCollection<FileConvertQueueItem> ConvertFileQueue = new BlockingCollection<FileConvertQueueItem>(5);

        private static Logger logger = NLog.LogManager.GetLogger("TankFileHelper");


        /// <summary>
        /// Recursively deletes the tank folder with its tank file and plates; any exception is
        /// logged at trace level and not rethrown, so the caller is not told of a failure.
        /// </summary>
        public static void DeleteTank(string baseLocation, Tank tank)
        {
            try
            {
                Directory.Delete(GetTankDir(baseLocation,tank), true);
            }
            catch (Exception ex)
            {
                logger.TraceException("DeleteTank", ex);
            }
        }

    }

    
}
