/*
 * Backs the CSV step of the import wizard. It holds the parsing options, keeps them in sync with
 * saved presets, and rebuilds a bounded preview table from the first source file whenever an
 * option that affects parsing changes. Each such setter calls CreatePreviewData, which cancels any
 * running preview and starts a background task. That task counts problem cells and rows, publishes
 * the table, and lets Validate set the wizard's ImporterConfigurationComplete flag. Selecting a
 * preset copies its values into the properties, while saving or exporting first copies the
 * properties back into it.
 */
using ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards;
using ZENRITIX.Core.IO;
using ZENRITIX.Core.Services;
using ZENRITIX.Data;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using Milabex.Core;
using Milabex.WPF.Core;
using Milabex.WPF.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ZENRITIX.CSV.Services.Importers
{
    public class CSVConfigurationViewModel : ViewModelBase, ICustomImportOptions {
        /// <summary>
        /// Caps on the preview grid: at most this many data rows and columns are parsed into
        /// PreviewData, whatever the file size.
        /// </summary>
        public const int PREVIEW_LINE_COUNT = 50;
        public const int PREVIEW_COLUMN_COUNT = 50;

        private ImportDataWizardDialogViewModel importDataWizardDialogViewModel;
        /// <summary>
        /// Set while LoadSelectedPreset copies many properties, so each setter's CreatePreviewData
        /// call is skipped and a single preview is built at the end.
        /// </summary>
        private bool disableCreatePreviewData;
        /// <summary>
        /// Problem count from the last preview that finished; Validate lets the wizard continue
        /// only when it is zero.
        /// </summary>
        private int previewErrorCount;
        private PresetManager<CSVConfigurationPreset> csvPresetManager;
        private bool flipHorizontal;
        private string selectedPresetName;
        /// <summary>
        /// Source of the token for the preview task now running; each CreatePreviewData call
        /// cancels it and replaces it.
        /// </summary>
        private CancellationTokenSource createPreviewDataCancellationTokenSource;
        private bool previewExceptionVisible = false;
        private string previewExceptionMessage;
        private ScanLayer selectedScanLayer;
        private bool allowEditPreset;
        private CSVConfigurationPreset selectedPreset;
        private string measurementUnitName;
        private MeasurementUnit selectedMeasurementUnit;
        private bool quotedValues;
        private string quoteCharacter;
        private int headerRowsToSkip;
        private int footerRowsToSkip;
        private int columnsToSkip;
        private int columnsToDiscard;
        private DataSeparator selectedSeparator;
        private double dataRangeMin;
        private double horizSampleSize;
        private double vertSampleSize;
        private bool importIntoExistingLayer;
        private bool newLayerVisible;
        private bool existingLayerVisible;
        private string downscaleFilterType;
        private string newLayerName;
        private DataTable previewData;

        public ObservableCollection<CSVConfigurationPreset> AvailablePresets { get; set; }
        public ObservableCollection<ScanLayer> AvailableLayers { get; } = new ObservableCollection<ScanLayer>();
        public ObservableCollection<MeasurementUnit> AvailableMeasurementUnits { get; } = new ObservableCollection<MeasurementUnit>();
        public ObservableCollection<DataSeparator> AvailableSeparators { get; set; } = new ObservableCollection<DataSeparator>();
        public ObservableCollection<string> AvailableDownscaleFilterTypes { get; set; } = new ObservableCollection<string>();
        public string[] AvailableQuoteCharacters { get; set; } = { "\"", "'" };

        /// <summary>
        /// Smallest sample sizes offered to the UI; both are recomputed through ToSmallUnitFromMM
        /// whenever SelectedMeasurementUnit changes.
        /// </summary>
        private double horizSampleMinimum = 1;
        private double vertSampleMinimum = 1;
        /// <summary>
        /// Starts at 100, matching SetDefaults, but the default preset loaded in the constructor
        /// replaces it.
        /// </summary>
        private double dataRangeMax = 100;

        public CSVConfigurationViewModel(ImportDataWizardDialogViewModel importDataWizardDialogViewModel) {
            this.importDataWizardDialogViewModel = importDataWizardDialogViewModel;
            // The preset manager reads and writes preset files under the presets path. The object
            // passed here is the built-in default: its unit follows the current region and its
            // separator follows the culture's list separator.
            csvPresetManager = new PresetManager<CSVConfigurationPreset>(ServiceManager.GetService<IFileManagerService>().PresetsPath, new CSVConfigurationPreset() {
                Name = "New Preset",
                ColumnsToSkip = 0,
                ColumnsToDiscard = 0,
                DataRangeMax = 1.0,
                DataRangeMin = 0.0,
                FooterRowsToSkip = 0,
                HeaderRowsToSkip = 0,
                HorizSampleSize = 1.0,
                VertSampleSize = 1.0,
                MeasurementUnit = RegionInfo.CurrentRegion.IsMetric ? MeasurementUnit.Metric.ToString() : MeasurementUnit.Imperial.ToString(),
                QuoteCharacter = "",
                QuotedValues = false,
                Separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator,
                IsBuiltinPreset = true,
            });
            // Order matters. Separators must exist before SetDefaults and the presets call
            // SetSeparator. LoadAvailablePresets selects the default preset, which copies its
            // values over the ones SetDefaults just set. The final CreatePreviewData cancels any
            // preview those setters started and builds one from the finished state.
            AvailablePresets = csvPresetManager.AvailablePresets;
            LoadAvailableSeparators();
            LoadAvailableLayers();
            LoadAvailableMeasurementUnits();
            SetDefaults();
            LoadAvailablePresets();
            LoadAvailableDownscaleFilterTypes();
            CreatePreviewData();
        }

        public bool FlipHorizontal {
            get {
                return flipHorizontal;
            }
            set {
                Set(() => FlipHorizontal, ref flipHorizontal, value);
            }
        }

        public double HorizSampleMinimum {
            get {
                return horizSampleMinimum;
            }
            set {
                Set(() => HorizSampleMinimum, ref horizSampleMinimum, value);
            }
        }

        public double VertSampleMinimum {
            get {
                return vertSampleMinimum;
            }
            set {
                Set(() => VertSampleMinimum, ref vertSampleMinimum, value);
            }
        }

        public string SelectedPresetName {
            get {
                return selectedPresetName;
            }
            set {
                // Writes the new name into the selected preset, then clears and restores
                // SelectedPreset so that setter sees a change and bindings refresh. Restoring it
                // also runs LoadSelectedPreset, which copies the preset's stored values back into
                // the properties and replaces any unsaved edits.
                if (Set(() => SelectedPresetName, ref selectedPresetName, value)) {
                    SelectedPreset.Name = SelectedPresetName;
                    NotifyPropertyChanged(() => AvailablePresets);
                    CSVConfigurationPreset selectedPreset = SelectedPreset;
                    SelectedPreset = null;
                    SelectedPreset = selectedPreset;
                }
            }
        }

        /// <summary>
        /// Returns the page to new-layer mode, rebuilds the preview and reloads the layer list from
        /// the wizard's current layout.
        /// </summary>
        public void Reset() {
            ImportIntoExistingLayer = false;
            CreatePreviewData();
            LoadAvailableLayers();
        }

        public ICommand ImportPresetCommand { get; set; }

        public void DoImportPreset(object param) {
            csvPresetManager.ImportPreset();
        }

        public ICommand ExportPresetCommand { get; set; }

        /// <summary>
        /// The current option values are copied into the preset and saved before it is exported, so
        /// the exported file matches what the page shows.
        /// </summary>
        public void DoExportPreset(object param) {
            SetSelectedPreset();
            csvPresetManager.SavePreset(SelectedPreset);
            csvPresetManager.ExportPreset(SelectedPreset);
        }

        public ICommand SavePresetCommand { get; set; }

        public void DoSavePreset(object param) {
            SetSelectedPreset();
            csvPresetManager.SavePreset(SelectedPreset);
        }

        public ICommand AddPresetCommand { get; set; }

        /// <summary>
        /// Creates a user preset; because IsBuiltinPreset is false, AllowEditPreset becomes true.
        /// Selecting it copies its defaults into the properties before it is saved.
        /// </summary>
        public void DoAddPreset(object param) {
            CSVConfigurationPreset preset = new CSVConfigurationPreset() {
                Name = "New Preset",
                ColumnsToSkip = 0,
                ColumnsToDiscard = 0,
                DataRangeMax = 1.0,
                DataRangeMin = 0.0,
                FooterRowsToSkip = 0,
                HeaderRowsToSkip = 0,
                HorizSampleSize = 1.0,
                VertSampleSize = 1.0,
                MeasurementUnit = RegionInfo.CurrentRegion.IsMetric ? MeasurementUnit.Metric.ToString() : MeasurementUnit.Imperial.ToString(),
                QuoteCharacter = "",
                QuotedValues = false,
                Separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator,
                IsBuiltinPreset = false,
            };
            SelectedPreset = preset;
            csvPresetManager.SavePreset(SelectedPreset);
        }

        public ICommand DeletePresetCommand { get; set; }

        /// <summary>
        /// After deletion the default preset is selected, which reloads its values into the
        /// properties and rebuilds the preview.
        /// </summary>
        public void DoDeletePreset(object param) {
            csvPresetManager.DeletePreset(SelectedPreset);
            SelectedPreset = csvPresetManager.DefaultPreset;
        }

        /// <summary>
        /// If the culture's list separator is none of the four offered, SetSeparator leaves
        /// SelectedSeparator unchanged. Each assignment that changes a value also starts a preview.
        /// </summary>
        private void SetDefaults() {
            SetSeparator(CultureInfo.CurrentCulture.TextInfo.ListSeparator);
            QuotedValues = false;
            QuoteCharacter = "";
            HeaderRowsToSkip = 0;
            FooterRowsToSkip = 0;
            ColumnsToSkip = 0;
            ColumnsToDiscard = 0;
            HorizSampleSize = 1.0;
            VertSampleSize = 1.0;
            DataRangeMin = 0.0;
            DataRangeMax = 100.0;
            ImportIntoExistingLayer = false;
            NewLayerVisible = true;
            NewLayerName = "";
        }

        /// <summary>
        /// Does nothing while disableCreatePreviewData is set. Otherwise the wizard is marked
        /// incomplete at once, so it cannot continue on stale results until the new preview
        /// finishes and calls Validate.
        /// </summary>
        private void CreatePreviewData() {
            if (!disableCreatePreviewData) {
                importDataWizardDialogViewModel.ImporterConfigurationComplete = false;
                // Assigns the field, not the property, so no change is raised here; the grid keeps
                // its current table until the task publishes a new one.
                previewData = null;
                // Cancelling only signals the old task. It still finishes reading, but it checks
                // the token before publishing and returns without touching PreviewData or the
                // error count.
                if (createPreviewDataCancellationTokenSource != null) {
                    createPreviewDataCancellationTokenSource.Cancel();
                }
                createPreviewDataCancellationTokenSource = new CancellationTokenSource();
                CancellationToken token = createPreviewDataCancellationTokenSource.Token;
                // Passing the token to the Task constructor also keeps the task from running at
                // all if it is cancelled before it starts.
                Task t = new Task(() => { CreatePreviewDataAsync(token); }, token);
                t.Start();
            }
        }

        /// <summary>
        /// Collects .csv files in the folder and, when includeSubfolders is set, recurses
        /// depth-first into each subfolder; a missing folder yields an empty list.
        /// </summary>
        private List<string> GetFilesFromFolder(string folderPath, bool includeSubfolders) {
            List<string> sourceFiles = new List<string>();
            if (Directory.Exists(folderPath)) {
                string[] anyCaseMatches = Directory.GetFiles(folderPath, "*.csv");
                sourceFiles.AddRange(anyCaseMatches);
                if (includeSubfolders) {
                    string[] subfolders = Directory.GetDirectories(folderPath);
                    foreach (string subfolder in subfolders) {
                        sourceFiles.AddRange(GetFilesFromFolder(subfolder, includeSubfolders));
                    }
                }
            }
            return sourceFiles;
        }

        /// <summary>
        /// Chooses between the wizard's explicit file list and a folder scan. A null list or folder
        /// gives an empty result, and the preview then reads nothing.
        /// </summary>
        private List<string> GetSourceFiles() {
            List<string> sourceFiles = new List<string>();
            if (importDataWizardDialogViewModel.SpecificFileImport) {
                if (importDataWizardDialogViewModel.SourceFiles != null) {
                    sourceFiles.AddRange(importDataWizardDialogViewModel.SourceFiles);
                }
            }
            else {
                if (importDataWizardDialogViewModel.SourceFolder!= null) {
                    sourceFiles.AddRange(GetFilesFromFolder(importDataWizardDialogViewModel.SourceFolder, importDataWizardDialogViewModel.IncludeSubfolders));
                }
            }
            return sourceFiles;
        }

        /// <summary>
        /// Trims whitespace, then any of the quote characters from both ends, so ` "3.5" ` becomes
        /// 3.5; quote characters inside the value are kept.
        /// </summary>
        private string StripQuotes(string source, string quoteCharacter) {
            source = source.Trim();
            source = source.Trim(quoteCharacter.ToCharArray());
            return source;
        }

        /// <summary>
        /// Runs on a pool thread and previews only the first source file. Errors are counted for
        /// out-of-range or unparsable cells, for rows whose cell count differs from the first row,
        /// for reading no rows, and for any exception, whose message is shown in place of the grid.
        /// </summary>
        private void CreatePreviewDataAsync(CancellationToken token) {
            DataTable dataTable = new DataTable();
            int errorCount = 0;

            List<string> sourceFiles = GetSourceFiles();
            if (sourceFiles.Count > 0) {

                try {

                    using (StreamReader sr = new StreamReader(sourceFiles[0])) {
                        int totalLines = CSVImportService.CountRows(sr);
                        // Data rows are the lines left after header and footer. For 120 lines with
                        // 2 header rows and 1 footer row, rowCount is 117 and is then capped to
                        // 50, so with a large file the footer lines are never reached.
                        int rowCount = totalLines - HeaderRowsToSkip - FooterRowsToSkip;
                        if (rowCount < 1) {
                            throw new Exception("Invalid number of rows");
                        }
                        if (rowCount > PREVIEW_LINE_COUNT) {
                            rowCount = PREVIEW_LINE_COUNT;
                        }
                        // Consumes the header lines so the first ReadLine in the loop returns the
                        // first data line.
                        for (int i = 0; i < HeaderRowsToSkip; i++) {
                            sr.ReadLine();
                        }
                        int rowIndex = 0;
                        int columnCount = 0;
                        while (rowIndex < rowCount && !sr.EndOfStream) {
                            string line = sr.ReadLine();
                            // Splits on the first character of the selected separator only; a
                            // separator inside quotes still splits the cell.
                            string[] cells = line.Split(SelectedSeparator.Separator[0]);
                            if (cells.Length > 0) {
                                int columnCountTotal = cells.Length;
                                // Example: 10 cells with ColumnsToSkip 2 and ColumnsToDiscard 1
                                // leave 7 usable columns. Fewer than 1 aborts the preview through
                                // the catch below.
                                int columnCountAdjusted = columnCountTotal - ColumnsToSkip - ColumnsToDiscard;
                                // A line of more than 8192 cells aborts the preview; this check
                                // runs before the width is capped to PREVIEW_COLUMN_COUNT.
                                if (columnCountTotal > 8192 || rowCount > 8192) {
                                    throw new Exception("CSV data exceeds maximum size (8192x8192)");
                                }
                                if (columnCountAdjusted < 1) {
                                    throw new Exception("Invalid number of columns");
                                }
                                // With 80 cells the width becomes 50, so with ColumnsToSkip 2 and
                                // ColumnsToDiscard 1 the preview shows cells 2 to 48 as 47
                                // columns. The discarded columns are taken from the capped width,
                                // not from the real end of the line.
                                if (columnCountTotal > PREVIEW_COLUMN_COUNT) {
                                    columnCountTotal = PREVIEW_COLUMN_COUNT;
                                }
                                // The first data row fixes the table's columns and the width that
                                // every later row is compared with.
                                if (rowIndex == 0) {
                                    for (int columnIndex = ColumnsToSkip; columnIndex < (columnCountTotal - ColumnsToDiscard); columnIndex++) {
                                        dataTable.Columns.Add();
                                    }
                                    columnCount = columnCountTotal;
                                }
                                // A row whose capped cell count differs from the first row gets a
                                // marker in its first cell and counts as an error. It still uses
                                // up one preview row. Example: the first row has 10 cells and a
                                // later row has 9.
                                if (columnCountTotal != columnCount) {
                                    DataRow dataRow = dataTable.NewRow();
                                    dataRow[0] = "#INVALID COLUMN COUNT#";
                                    dataTable.Rows.Add(dataRow);
                                    rowIndex++;
                                    errorCount++;
                                }
                                else {
                                    DataRow dataRow = dataTable.NewRow();
                                    for (int columnIndex = ColumnsToSkip; columnIndex < (columnCountTotal - ColumnsToDiscard); columnIndex++) {
                                        // Shifts file column indexes so that the first kept column
                                        // lands in preview column 0.
                                        int previewColumnIndex = columnIndex - ColumnsToSkip;
                                        if (!string.IsNullOrWhiteSpace(cells[columnIndex])) {
                                            double val;
                                            string stringVal = cells[columnIndex];
                                            // Quotes are stripped only when QuotedValues is on;
                                            // otherwise a quoted number fails to parse and is
                                            // marked.
                                            if (QuotedValues) {
                                                stringVal = StripQuotes(stringVal, QuoteCharacter);
                                            }
                                            // Parsing uses the current culture, so the decimal
                                            // separator follows the user's locale.
                                            if (double.TryParse(stringVal, out val)) {
                                                // Both bounds are inclusive: with a range of 0 to
                                                // 100, 0 and 100 show as values and 100.5 is marked
                                                // out of range.
                                                if (val < DataRangeMin || val > DataRangeMax) {
                                                    dataRow[previewColumnIndex] = "#OUT OF RANGE#";
                                                    errorCount++;
                                                }
                                                else {
                                                    dataRow[previewColumnIndex] = val;
                                                }
                                            }
                                            else {
                                                dataRow[previewColumnIndex] = "#PARSE ERROR#";
                                                errorCount++;
                                            }
                                        }
                                        else {
                                            // Empty or whitespace cells show as 0 and are not
                                            // counted as errors.
                                            dataRow[previewColumnIndex] = 0;
                                        }
                                    }
                                    dataTable.Rows.Add(dataRow);
                                    rowIndex++;
                                }
                            }
                            else {
                                errorCount++;
                            }
                        }
                        // A task that has been superseded stops here, so its table never replaces
                        // a newer one.
                        if (token.IsCancellationRequested) {
                            return;
                        }
                        PreviewData = dataTable;
                        // If the file ended before any data row was read, the empty table is still
                        // published but counted as an error.
                        if (rowIndex == 0) {
                            errorCount++;
                        }
                        PreviewExceptionVisible = false;
                    }
                }
                catch (Exception ex) {
                    if (token.IsCancellationRequested) {
                        return;
                    }
                    // Replaces the IO message raised when another process holds the file with a
                    // shorter text; other messages, including the ones thrown above, are shown as
                    // they are.
                    if (ex.Message.StartsWith("The process cannot")) {
                        PreviewExceptionMessage = "Cannot access selected file";
                    }
                    else {
                        PreviewExceptionMessage = ex.Message;
                    }
                    errorCount++;
                    PreviewExceptionVisible = true;
                }
            }
            // Superseded tasks also skip Validate, which leaves the completion flag to the newest
            // task. With no source files the count stays 0, and Validate decides on the layer
            // choice alone.
            if (token.IsCancellationRequested) {
                return;
            }
            previewErrorCount = errorCount;
            Validate();
        }

        public bool PreviewExceptionVisible {
            get {
                return previewExceptionVisible;
            }
            set {
                Set(() => PreviewExceptionVisible, ref previewExceptionVisible, value);
            }
        }

        public string PreviewExceptionMessage {
            get {
                return previewExceptionMessage;
            }
            set {
                Set(() => PreviewExceptionMessage, ref previewExceptionMessage, value);
            }
        }

        /// <summary>
        /// True when the chosen target is set: an existing layer when importing into one, otherwise
        /// a new layer name that is not blank.
        /// </summary>
        private bool EnsureDataSourceSelected() {
            if (ImportIntoExistingLayer) {
                if (SelectedScanLayer == null) {
                    return false;
                }
            }
            else if (string.IsNullOrWhiteSpace(NewLayerName)) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs after each finished preview and whenever the layer choice or the new layer name
        /// changes.
        /// </summary>
        private void Validate() {
            if (previewErrorCount == 0 && EnsureDataSourceSelected()) {
                importDataWizardDialogViewModel.ImporterConfigurationComplete = true;
            }
            else {
                importDataWizardDialogViewModel.ImporterConfigurationComplete = false;
            }
        }

        private void LoadAvailableDownscaleFilterTypes() {
            AvailableDownscaleFilterTypes.Add("Minimum");
            AvailableDownscaleFilterTypes.Add("Maximum");
            DownscaleFilterType = AvailableDownscaleFilterTypes[0];
        }

        /// <summary>
        /// Reloads presets from disk, rebinds the list and selects the default, which copies its
        /// values into the properties and rebuilds the preview.
        /// </summary>
        private void LoadAvailablePresets() {
            csvPresetManager.LoadAvailablePresets();
            AvailablePresets = csvPresetManager.AvailablePresets;
            SelectedPreset = csvPresetManager.DefaultPreset;
        }

        /// <summary>
        /// Lists the layers of the wizard's selected layout and selects the first. With no layout
        /// or no layers the list stays empty and SelectedScanLayer keeps its previous value.
        /// </summary>
        private void LoadAvailableLayers() {
            AvailableLayers.Clear();
            if (importDataWizardDialogViewModel.SelectedLayout != null) {
                using (LayoutController lsController = new LayoutController()) {
                    foreach (ScanLayer layer in lsController.ListScanLayers(importDataWizardDialogViewModel.SelectedLayout)) {
                        AvailableLayers.Add(layer);
                    }
                }
            }
            if (AvailableLayers.Count > 0) {
                SelectedScanLayer = AvailableLayers[0];
            }
        }

        private void LoadAvailableMeasurementUnits() {
            AvailableMeasurementUnits.Add(MeasurementUnit.Metric);
            AvailableMeasurementUnits.Add(MeasurementUnit.Imperial);
            SelectedMeasurementUnit = MeasurementUnit.Metric;
        }

        private void LoadAvailableSeparators() {
            AvailableSeparators.Add(new DataSeparator("Comma", ","));
            AvailableSeparators.Add(new DataSeparator("Semicolon", ";"));
            AvailableSeparators.Add(new DataSeparator("Space", " "));
            AvailableSeparators.Add(new DataSeparator("Tab", "\t"));
        }

        /// <summary>
        /// Copies the current option values into the selected preset before a save. Flip, downscale
        /// filter, layer choice and sample minimums are not stored. The unit is stored as its
        /// ToString text, which LoadSelectedPreset later compares with "Metric".
        /// </summary>
        private void SetSelectedPreset() {

            SelectedPreset.Separator = SelectedSeparator.Separator;
            SelectedPreset.QuotedValues = QuotedValues;
            SelectedPreset.QuoteCharacter = QuoteCharacter;
            SelectedPreset.HeaderRowsToSkip = HeaderRowsToSkip;
            SelectedPreset.FooterRowsToSkip = FooterRowsToSkip;
            SelectedPreset.ColumnsToSkip = ColumnsToSkip;
            SelectedPreset.ColumnsToDiscard = ColumnsToDiscard;
            SelectedPreset.DataRangeMax = DataRangeMax;
            SelectedPreset.DataRangeMin = DataRangeMin;
            SelectedPreset.HorizSampleSize = HorizSampleSize;
            SelectedPreset.VertSampleSize = VertSampleSize;
            SelectedPreset.MeasurementUnit = SelectedMeasurementUnit.ToString();
            
        }

        /// <summary>
        /// Copies the preset into the properties while preview rebuilding is suppressed, then
        /// builds one preview. The flag must be cleared before the final call, or that call would
        /// do nothing.
        /// </summary>
        private void LoadSelectedPreset() {
            disableCreatePreviewData = true;
            SetSeparator(SelectedPreset.Separator);
            QuotedValues = SelectedPreset.QuotedValues;
            // The QuotedValues setter rewrites QuoteCharacter, so this assignment must come after
            // it or the preset's quote character would be lost.
            QuoteCharacter = SelectedPreset.QuoteCharacter;
            HeaderRowsToSkip = SelectedPreset.HeaderRowsToSkip;
            FooterRowsToSkip = SelectedPreset.FooterRowsToSkip;
            ColumnsToSkip = SelectedPreset.ColumnsToSkip;
            ColumnsToDiscard = SelectedPreset.ColumnsToDiscard;
            DataRangeMax = SelectedPreset.DataRangeMax;
            DataRangeMin = SelectedPreset.DataRangeMin;
            HorizSampleSize = SelectedPreset.HorizSampleSize;
            VertSampleSize = SelectedPreset.VertSampleSize;
            // A null unit keeps the current selection; any text other than "Metric" selects
            // Imperial.
            if (SelectedPreset.MeasurementUnit != null) {
                SelectedMeasurementUnit = SelectedPreset.MeasurementUnit == "Metric" ? MeasurementUnit.Metric : MeasurementUnit.Imperial;
            }
            disableCreatePreviewData = false;
            CreatePreviewData();
        }

        /// <summary>
        /// Selects the offered separator whose text matches exactly; with no match the selection is
        /// left as it was.
        /// </summary>
        private void SetSeparator(string separatorString) {
            foreach (DataSeparator separator in AvailableSeparators) {
                if (separator.Separator == separatorString) {
                    SelectedSeparator = separator;
                }
            }
        }

        public ScanLayer SelectedScanLayer {
            get {
                return selectedScanLayer;
            }
            set {
                Set(() => SelectedScanLayer, ref selectedScanLayer, value);
            }
        }

        public bool AllowEditPreset {
            get {
                return allowEditPreset;
            }
            set {
                Set(() => AllowEditPreset, ref allowEditPreset, value);
            }
        }

        public CSVConfigurationPreset SelectedPreset {
            get {
                return selectedPreset;
            }
            set {
                // Setting null, as the rename does, changes the field but loads nothing. A
                // non-null preset is copied into the properties, and built-in presets are made
                // read-only through AllowEditPreset.
                if (Set(() => SelectedPreset, ref selectedPreset, value)) {
                    if (SelectedPreset != null) {
                        LoadSelectedPreset();
                        if (SelectedPreset.IsBuiltinPreset) {
                            AllowEditPreset = false;
                        }
                        else {
                            AllowEditPreset = true;
                        }
                    }
                }
            }
        }

        public string MeasurementUnitName {
            get {
                return measurementUnitName;
            }
            set {
                Set(() => MeasurementUnitName, ref measurementUnitName, value);
            }
        }

        public MeasurementUnit SelectedMeasurementUnit {
            get {
                return selectedMeasurementUnit;
            }
            set {
                // A new unit rebuilds the preview, updates the unit label and recomputes both
                // sample minimums.
                if (Set(() => SelectedMeasurementUnit, ref selectedMeasurementUnit, value)) {
                    CreatePreviewData();
                    MeasurementUnitName = SelectedMeasurementUnit.SmallUnitName;
                    HorizSampleMinimum = selectedMeasurementUnit.ToSmallUnitFromMM(1, 0);
                    VertSampleMinimum = selectedMeasurementUnit.ToSmallUnitFromMM(1, 0);
                }
            }
        }

        public bool QuotedValues {
            get {
                return quotedValues;
            }
            set {
                // Turning quoting on selects the double quote and turning it off clears the
                // character. That assignment starts another preview, which cancels the one started
                // just before.
                if (Set(() => QuotedValues, ref quotedValues, value)) {
                    CreatePreviewData();
                    if (!QuotedValues) {
                        QuoteCharacter = "";
                    }
                    else {
                        QuoteCharacter = "\"";
                    }
                }
            }
        }

        public string QuoteCharacter {
            get {
                return quoteCharacter;
            }
            set {
                if (Set(() => QuoteCharacter, ref quoteCharacter, value)) {
                    CreatePreviewData();
                }
            }
        }

        public int HeaderRowsToSkip {
            get {
                return headerRowsToSkip;
            }
            set {
                // Negative counts are clamped to 0 before the comparison, so typing -3 stores 0
                // and rebuilds the preview only if the value was not already 0.
                if (value < 0) {
                    value = 0;
                }
                if (Set(() => HeaderRowsToSkip, ref headerRowsToSkip, value)) {
                    CreatePreviewData();
                }
            }
        }

        public int FooterRowsToSkip {
            get {
                return footerRowsToSkip;
            }
            set {
                if (value < 0) {
                    value = 0;
                }
                if (Set(() => FooterRowsToSkip, ref footerRowsToSkip, value)) {
                    CreatePreviewData();
                }
            }
        }

        /// <summary>
        /// Sets which file column becomes preview column 0.
        /// </summary>
        public int ColumnsToSkip {
            get {
                return columnsToSkip;
            }
            set {
                if (value < 0) {
                    value = 0;
                }
                if (Set(() => ColumnsToSkip, ref columnsToSkip, value)) {
                    CreatePreviewData();
                }
            }
        }

        /// <summary>
        /// Counts trailing columns dropped from each line's capped width.
        /// </summary>
        public int ColumnsToDiscard {
            get {
                return columnsToDiscard;
            }
            set {
                if (value < 0) {
                    value = 0;
                }
                if (Set(() => ColumnsToDiscard, ref columnsToDiscard, value)) {
                    CreatePreviewData();
                }
            }
        }

        public DataSeparator SelectedSeparator {
            get {
                return selectedSeparator;
            }
            set {
                if (Set(() => SelectedSeparator, ref selectedSeparator, value)) {
                    CreatePreviewData();
                }
            }
        }

        /// <summary>
        /// Lower inclusive bound applied to every parsed cell; changing either bound re-marks the
        /// cells in a new preview.
        /// </summary>
        public double DataRangeMin {
            get {
                return dataRangeMin;
            }
            set {
                if (Set(() => DataRangeMin, ref dataRangeMin, value)) {
                    CreatePreviewData();
                }
            }
        }

        public double DataRangeMax {
            get {
                return dataRangeMax;
            }
            set {
                if (Set(() => DataRangeMax, ref dataRangeMax, value)) {
                    CreatePreviewData();
                }
            }
        }

        /// <summary>
        /// Sample sizes do not affect parsing, so changing them does not rebuild the preview.
        /// </summary>
        public double HorizSampleSize {
            get {
                return horizSampleSize;
            }
            set {
                Set(() => HorizSampleSize, ref horizSampleSize, value);
            }
        }

        public double VertSampleSize {
            get {
                return vertSampleSize;
            }
            set {
                Set(() => VertSampleSize, ref vertSampleSize, value);
            }
        }

        /// <summary>
        /// Switching to an existing layer loads the layers if the list is empty. The two visibility
        /// flags are always set opposite to each other, and the wizard flag is recomputed.
        /// </summary>
        public bool ImportIntoExistingLayer {
            get {
                return importIntoExistingLayer;
            }
            set {
                if (Set(() => ImportIntoExistingLayer, ref importIntoExistingLayer, value)) {
                    if (ImportIntoExistingLayer) {
                        if (AvailableLayers.Count == 0) {
                            LoadAvailableLayers();
                        }
                        ExistingLayerVisible = true;
                        NewLayerVisible = false;
                    }
                    else {
                        NewLayerVisible = true;
                        ExistingLayerVisible = false;
                    }
                    Validate();
                }
            }
        }

        public bool NewLayerVisible {
            get {
                return newLayerVisible;
            }
            set {
                Set(() => NewLayerVisible, ref newLayerVisible, value);
            }
        }

        public bool ExistingLayerVisible {
            get {
                return existingLayerVisible;
            }
            set {
                Set(() => ExistingLayerVisible, ref existingLayerVisible, value);
            }
        }

        public string DownscaleFilterType {
            get {
                return downscaleFilterType;
            }
            set {
                Set(() => DownscaleFilterType, ref downscaleFilterType, value);
            }
        }

        public string NewLayerName {
            get { return newLayerName; }
            set { if (Set(() => NewLayerName, ref newLayerName, value)) { Validate(); } }
        }

        /// <summary>
        /// Replaced as a whole by the preview task, from its own thread, once parsing finishes.
        /// </summary>
        public DataTable PreviewData {
            get {
                return previewData;
            }
            set {
                Set(() => PreviewData, ref previewData, value);
            }
        }


    }
}
