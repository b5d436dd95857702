/*
 * Imports Scorpion B-scan recordings (.xps with a same-named .CSV, or .bsn) into an inspection
 * layout. Each file goes to one of three format-specific importers, and every scan it returns is
 * placed on the layout. ImportFiles creates a fresh MipRenderer and hands it to each importer that
 * implements ICombinedImporterService. It then picks an importer for each sorted file, imports its
 * scans, builds a ScanLayoutInfo per scan and saves through a LayoutController. Placement comes
 * from filename patterns (column, row, course or plain stack index); an unmatched name leaves the
 * position unset and turns auto-tiling on. A failure in one file is reported as a progress message
 * and the loop moves on to the next file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Milabex.Core;

using ZENRITIX.CoreModules.Maths;
using ZENRITIX.CoreModules.Services;
using ZENRITIX.CoreModules.Services.Importers;
using ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards;
using System.Text.RegularExpressions;
using ZENRITIX.Data.Controllers;
using System.Windows;
using ZENRITIX.Data.EF;
using System.Globalization;
using Milabex.DSP;

namespace ZENRITIX.RScanScorpion.ServicesManager.Importers
{
    public class CombinedRScanImportService : BaseImportService
    {
        // State information
        private const double SCANWIDTH = 10;

        public override string RequireModule => "Scorpion1";

        /// <summary>
        /// Created anew at the start of each ImportFiles call, passed to the sub-importers in
        /// InitializeImporters, and disposed after the file loop.
        /// </summary>
        MipRenderer mipRenderer;

        // importer for variois file types
        private Importers importerToUse = Importers.Error;
        /// <summary>
        /// One importer per recognised format, built once in the constructor and reused across
        /// imports; Error is never added as a key, so ImportFiles checks ContainsKey as well.
        /// </summary>
        private Dictionary<Importers, BaseImportService> importerServices = new Dictionary<Importers, BaseImportService>();

        public CombinedRScanImportService()
        {
            CreateImporters();
        }

        // Create a session of each of the services that are being used to possible import files
        private void CreateImporters()
        {
            importerServices.Add(Importers.V1, new RScanScorpionImportService_V1());
            importerServices.Add(Importers.V2, new RScanScorpionImportService_V2());
            importerServices.Add(Importers.BSN, new RScanScorpionImportService_BSN());
        }

        public bool disableAutoTile;

        /// <summary>
        /// ImportFiles overwrites this for every scan, so after an import it reflects only whether
        /// the last scan's filename matched a position pattern.
        /// </summary>
        public override bool DisableAutoTile
        {
            get { return disableAutoTile; }
            set { disableAutoTile = value; }
        }

        /// <summary>
        /// Matches the single id that RScanScorpionAscanReader reports in SupportedDevices.
        /// </summary>
        public override int DeviceId => 300;

        public override string ToString()
        {
            return "Milabex: BScan (*.xps, *.bsn)";
        }

        public override string FileFilter =>
            "Milabex BScan Data files (*.xps, *.bsn)|*.xps;*.bsn";

        public override string DeviceDescription =>
            "Scorpion 1.0 : Remote access ultrasonic crawler";

        // import files from a folder
        public override void ImportFolder(Inspection inspection, Layout layout, ImportOptions options,
                ICustomImportOptions customOptions, String folder, ImportResult result)
        {
            // Only the folder's top level is searched, keeping paths whose lower-cased text ends
            // in "xps" or "bsn".
            var xpsFiles = Directory.EnumerateFiles(folder).Where(file => file.ToLower().EndsWith("xps") || file.ToLower().EndsWith("bsn"));
            var files = xpsFiles.ToArray();

            ImportFiles(inspection, layout, options, customOptions, files, result);
        }

        // determine which of the 3 potential file formats to read
        private Importers CheckFileType(FileInfo fileInfo)
        {
            // An .xps file is told apart by its same-named .CSV header: a first line starting with
            // "inspection company" (any case) means V2, anything else V1. A missing CSV, or an
            // empty one whose first line is null, throws here, and ImportFiles reports that as a
            // per-file error.
            if (fileInfo.Extension.ToLower().EndsWith("xps"))   // a CSV header file and XPS binary file
            {
                String csvFilename = Path.ChangeExtension(fileInfo.FullName, ".CSV");
                using (StreamReader sr = new StreamReader(csvFilename))
                {
                    String firstLine = sr.ReadLine();
                    sr.Close();
                    if (firstLine.ToLower().StartsWith("inspection company"))
                        return Importers.V2;
                    else
                        return Importers.V1;
                }
            }
            else if (fileInfo.Extension.ToLower().EndsWith("bsn"))     // BSN format
            {
                return Importers.BSN;
            }
            else                                                // default to error
                return Importers.Error;
        }

        // call each service to initialize for the 1st file depth
        void InitializeImporters()
        {
            // Runs once per ImportFiles call, before the file loop, so every sub-importer works
            // with the renderer created for that call.
            foreach (var importerService in importerServices)
            {
                var combinedService = importerService.Value as ICombinedImporterService;
                if (combinedService != null)
                    combinedService.Init(mipRenderer);
            }
        }

        public override void ImportFiles(Inspection inspection, Layout layout, ImportOptions importOptions,
            ICustomImportOptions customOptions, string[] filePaths, ImportResult result)
        {
            try
            {
                List<Scan> currentlyImportedScans = new List<Scan>();

                mipRenderer = new MipRenderer();
                InitializeImporters();

                // The base class turns the paths into FileInfo objects ordered according to
                // importOptions.
                List<FileInfo> files = GetSortedFiles(filePaths,importOptions);

                using (LayoutController layoutController = new LayoutController())
                {
                    // Each file gets its own try block, so an unreadable or unrecognised file does
                    // not stop the remaining ones.
                    foreach (FileInfo file in files)
                        {
                            try
                            {
                                importerToUse = CheckFileType(file);
                                // Error covers unknown extensions; ContainsKey covers a format
                                // with no registered importer.
                                if (importerToUse == Importers.Error || !importerServices.ContainsKey(importerToUse))
                                    throw new Exception("Unable to find suitable importer");

                                List<Scan> scans = null;

                                // import the raw file - the set of scans
                                {
                                    ICombinedImporterService activeImporterService = importerServices[importerToUse] as ICombinedImporterService;
                                    WriteProgressMessage(string.Format("Importing '{0}'", file.Name));
                                    scans = activeImporterService.ImportFile(inspection, file.FullName, importOptions, customOptions, result);

                                    result.ImportedScans.AddRange(scans);
                                }

                                double currentScanHeight = 0;
                                // Sum of the heights of all scans from this file; only
                                // course-stack placement uses it, to drop each course by one whole
                                // file's height.
                                double totalHeight = scans.Sum(s => s.Height);

                                foreach (Scan scan in scans)
                                {
                                    ScanLayoutInfo info = null;

                                    currentlyImportedScans.Add(scan);

                                    // Scale keeps the exact width and height, while size truncates
                                    // them to int: a width of 120.7 gives ScaleX 120.7 and SizeX
                                    // 120. Rotation starts at 0, and only row-stack placement
                                    // changes it.
                                    info = new ScanLayoutInfo
                                    {
                                        ScanId = scan.Id,
                                        FileId = scan.FileId,
                                        LayoutId = layout.Id,
                                        Rotation = 0,
                                        ScaleX = scan.Width,
                                        ScaleY = scan.Height,
                                        SizeX = (int)scan.Width,
                                        SizeY = (int)scan.Height,
                                        SourceType = scan.SourceType,
                                        Direction = scan.ScanDirection,
                                        ScanLastWriteTime = file.LastWriteTime,
                                        SegmentIndex = scan.SegmentIndex,
                                        SegmentCount = scan.SegmentCount
                                    };

                                    // The same object is positioned below, so the entry already in
                                    // the result ends up with the final position.
                                    result.LayoutItems.Add(info);

                                    // A recognised filename gives an explicit position, which is
                                    // shifted by the import offset and disables auto-tiling;
                                    // otherwise auto-tiling stays on. Example: position (250, -25)
                                    // with offset (10, 5) becomes (260, -20).
                                    if (SetPositionFromFilename(scan, totalHeight, info, file) == false)
                                        DisableAutoTile = false;
                                    else
                                    {
                                        info.Position = new Point(info.Position.X + importOptions.ImportOffset.X, info.Position.Y + importOptions.ImportOffset.Y);
                                        DisableAutoTile = true;
                                    }

                                    layoutController.AddScanLayoutInfo(info);

                                    info.Scan = scan;
                                    info.ScanId = scan.Id;

                                    currentScanHeight += scan.Height;
                                }

                                // Saved once per file, so scans from files processed before a
                                // later failure remain stored.
                                layoutController.SaveChanges();
                            }
                            catch (Exception ex)
                            {
                                // The error and two marker lines go to the progress output rather
                                // than propagating, and the loop continues with the next file.
                                WriteProgressMessage(ex.Message, CoreModules.Events.ProgressMessageType.Error);
                                WriteProgressMessage("");
                                WriteProgressMessage("!!");
                            }
                        }
                }

                mipRenderer.Dispose();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        // Worker function to use regular expression to decode the position from the filename
        public bool SetPositionFromFilename(Scan scan, double totalHeight, ScanLayoutInfo scanLayoutInfo, FileInfo fileInfo)
        {
            // Tries the patterns in the order column, row, course, horizontal and applies the
            // first match. It returns false and leaves the layout info untouched when none
            // matches. Horizontal comes last because a course name such as
            // Pipe_Course_2_Scan_3.xps also ends in _3.xps and would satisfy it.
            string filename = fileInfo.Name;

            // Match Horizontal-stack (x.xps)
            var horizontalStackRegex = new Regex(@"(?<filename>.+)_(?<stackindex>\d+).([xX][pP][sS]|[bB][sS][nN])");
            // Column and row names carry an index, a spacing and a unit: Plate_Col_4_2.5_mm.xps
            // gives index 4, spacing 2.5 and units mm.
            var columnStackRegex = new Regex(@"(?<filename>.+)_Col_(?<columnindex>\d+)_(?<spacing>\d*\.*\d+)_(?<units>.+).([xX][pP][sS]|[bB][sS][nN])");
            var rowStackRegex = new Regex(@"(?<filename>.+)_Row_(?<rowindex>\d+)_(?<spacing>\d*\.*\d+)_(?<units>.+).([xX][pP][sS]|[bB][sS][nN])");
            var courseStackRegex = new Regex(@"(?<filename>.+)_Course_(?<courseindex>\d+)_Scan_(?<scanindex>\d+).([xX][pP][sS]|[bB][sS][nN])");

            Match hrMatch = horizontalStackRegex.Match(filename);
            Match columnMatch = columnStackRegex.Match(filename);
            Match rowMatch = rowStackRegex.Match(filename);
            Match courseMatch = courseStackRegex.Match(filename);

            // Column stack
            if (columnMatch.Success)
                SetColumnStackPosition(scan, scanLayoutInfo, columnMatch);
            // Row stack
            else if (rowMatch.Success)
                SetRowStackPosition(scan, scanLayoutInfo, rowMatch);
            // Course stack
            else if (courseMatch.Success)
                SetCourseStackPosition(scan, totalHeight, scanLayoutInfo, courseMatch);
                // horizontal stack
            else if (hrMatch.Success)
                SetHorizontalStackPosition(scan, scanLayoutInfo, hrMatch);
                // no match for filename
            else
                return false;

            return true;
        }

        // Position data for the left of the material for a single scan
        private void SetHorizontalStackPosition(
            Scan scan,
            ScanLayoutInfo scanLayoutInfo,
            Match regexMatch)
        {
            // The stack index is 1-based. X = width*(index-1) + width/2, so width 100, height 50,
            // index 3 and segment 0 give (250, -25).
            int stackIndex = int.Parse(regexMatch.Groups["stackindex"].Value, CultureInfo.InvariantCulture);

            // Regress the current scan set from the start position if there are previous segments
            double regress = scan.SegmentIndex * 8192;

            // Each earlier segment moves the scan a further 8192 toward negative Y; segment 1 of
            // the example above lands at Y = -8192 - 25 = -8217.
            scanLayoutInfo.Position = new Point((scan.Width * (stackIndex - 1)) + (scan.Width / 2), -regress + -(scan.Height / 2));
        }

        // Position data for the left of the material for a single scan
        private void SetColumnStackPosition(
            Scan scan,
            ScanLayoutInfo scanLayoutInfo,
            Match regexMatch)
        {
            // X is the column index times the spacing, with no half-width term: index 4 with
            // spacing 2.5 gives X = 10.
            int columnStackIndex = int.Parse(regexMatch.Groups["columnindex"].Value, CultureInfo.InvariantCulture);
            double spacing = double.Parse(regexMatch.Groups["spacing"].Value, CultureInfo.InvariantCulture);

            // With "inch" (any case), the spacing is converted to millimetres from the imperial
            // small unit; any other unit text leaves the value unchanged.
            if (regexMatch.Groups["units"].Value.ToLower() == "inch")
                // Returns MM from imperial unit smallest denominator (e.g 0.01")
                spacing = MeasurementUnit.Imperial.ToMMFromSmallUnit(spacing);

            // Regress the current scan set from the start position if there are previous segments
            double regress = scan.SegmentIndex * 8192;

            // Y follows the same segment and half-height rule as the horizontal stack: segment 0
            // with height 50 gives Y = -25.
            scanLayoutInfo.Position = new Point(columnStackIndex * spacing, -regress + -(scan.Height / 2));
        }

        // Position data for the left of the material for a single scan
        private void SetRowStackPosition(
            Scan scan,
            ScanLayoutInfo scanLayoutInfo,
            Match regexMatch)
        {
            int rowStackIndex = int.Parse(regexMatch.Groups["rowindex"].Value, CultureInfo.InvariantCulture);
            double spacing = double.Parse(regexMatch.Groups["spacing"].Value, CultureInfo.InvariantCulture);

            if (regexMatch.Groups["units"].Value.ToLower() == "inch")
                // Returns MM from imperial unit smallest denominator (e.g 0.01")
                spacing = MeasurementUnit.Imperial.ToMMFromSmallUnit(spacing);

            // Regress the current scan set from the start position if there are previous segments
            double regress = scan.SegmentIndex * 8192;

            // The axes are swapped compared with columns: X grows with the segment offset plus
            // half the height, and Y steps down by the row index times the spacing.
            scanLayoutInfo.Position = new Point(regress + (scan.Height / 2), -(rowStackIndex * spacing));
            // A quarter turn (pi/2 radians); this is the only placement that rotates the scan. Row
            // 3, spacing 2, height 50 and segment 0 give position (25, -6).
            scanLayoutInfo.Rotation = (Math.PI * 0.5);
        }

        // Position data for the left of the material for a single scan in a course stack
        private void SetCourseStackPosition(
            Scan scan,
            double totalHeight,
            ScanLayoutInfo scanLayoutInfo,
            Match regexMatch)
        {
            // The course index selects the vertical band and the scan index the horizontal slot,
            // both 1-based.
            int courseStackIndex = int.Parse(regexMatch.Groups["courseindex"].Value, CultureInfo.InvariantCulture);
            int scanIndex = int.Parse(regexMatch.Groups["scanindex"].Value, CultureInfo.InvariantCulture);

            // Regress the current scan set from the start position if there are previous segments
            double regress = scan.SegmentIndex * 8192;

            // Width 100, height 50, totalHeight 150, course 2, scan 3 and segment 0 give X = 100*2
            // + 50 = 250 and Y = -150*1 - 25 = -175.
            scanLayoutInfo.Position = new Point((scan.Width * (scanIndex - 1)) + (scan.Width / 2), -totalHeight * (courseStackIndex - 1) + (-regress + -(scan.Height / 2) ));
        }

        public override List<View> CreateDefaultViews(Layout layout, List<ScanGroup> scanGroups)
        {
            // Builds the thickness, surface and amplitude views for the layout, all using the
            // Minimum blend mode. The first two use mm/in units and amplitude uses percent; each
            // is added to the controller and returned in creation order.
            List<View> result = new List<View>();

            using (var controller = new LayoutController())
            {
                View materialThickness = new View
                {
                    Name = "Material Thickness",
                    LayoutId = layout.Id,
                    CompositionMode = (int)ZENRITIX.CoreModules.Graphics.BlendMode.Minimum,
                    MeasurementTypeUnits = (int)ZENRITIX.Data.MeasurementDataTypeUnits.mm_in,
                };
                controller.AddView(materialThickness);
                result.Add(materialThickness);

                View surfaceMap = new View
                {
                    Name = "Surface",
                    LayoutId = layout.Id,
                    CompositionMode = (int)ZENRITIX.CoreModules.Graphics.BlendMode.Minimum,
                    MeasurementTypeUnits = (int)ZENRITIX.Data.MeasurementDataTypeUnits.mm_in,
                };
                controller.AddView(surfaceMap);
                result.Add(surfaceMap);

                View ampView = new View
                {
                    Name = "Amplitude",
                    LayoutId = layout.Id,
                    CompositionMode = (int)ZENRITIX.CoreModules.Graphics.BlendMode.Minimum,
                    MeasurementTypeUnits = (int)ZENRITIX.Data.MeasurementDataTypeUnits.percent,
                };
                controller.AddView(ampView);
                result.Add(ampView);
            }

            return result;
        }

        // State information for importer to use - updated after every file read
        enum Importers
        {
            /// <summary>
            /// V1 and V2 are the two .xps variants told apart by the CSV's first line, and BSN is
            /// the .bsn format. Error marks an unknown extension and has no entry in
            /// importerServices.
            /// </summary>
            V1,
            V2,
            BSN,
            Error   // Unknown file type
        }
    }
}
