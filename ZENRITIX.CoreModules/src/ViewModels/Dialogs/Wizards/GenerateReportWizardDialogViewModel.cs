/*
 * Drives a report wizard for one inspection of an asset. It builds a tree of the inspection's
 * layouts and their views, lets the user check views and, for the selected view, check and reorder
 * its scans, areas and plates, and hands the collected selections to the report renderer when the
 * progress page is shown. Per-view checks live in SelectedItems and per-layout order in ScanOrder,
 * AreaOrder and PlateOrder, so the visible lists must be saved into them before a view or layout
 * change and reapplied after the lists are reloaded. Named configurations store that state as a
 * fixed sequence of BinaryFormatter objects in "{inspection id}_{name}.config" files, read back in
 * the same order through a binder that limits the accepted types. Progress and file-progress
 * events are marshalled to the UI thread and appended to a FlowDocument in timed batches.
 */
using ActiproSoftware.Windows.Controls.Wizard;
using Aspose.Words.Lists;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.Reporting;
using ZENRITIX.CoreModules.Reporting.Model;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using Milabex.Collections;
using Milabex.Core;
using Milabex.WPF.Core;
using Milabex.WPF.DragDrop;
using Milabex.WPF.Services;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml.Linq;

namespace ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards
{
    public class GenerateReportWizardDialogViewModel : DialogViewModel
    {
        /// <summary>
        /// Splits a configuration file name into the inspection id and the configuration name, e.g.
        /// "12_Weekly.config" gives id "12" and name "Weekly"; it must agree with the name format
        /// built in GetConfigurationFilePath.
        /// </summary>
        private const string CONFIG_NAME_PATTERN = @"(?<id>[0-9]+)_(?<name>.+)\.config";
        #region Progress Message Stuff

        /// <summary>
        /// One queued progress line with its severity, which later selects its colour in
        /// WriteProgress.
        /// </summary>
        private struct ProgressMessage
        {
            public string Message;
            public ProgressMessageType Type;
        }
        public FlowDocument ProgressDocument { get; } = new FlowDocument();

        /// <summary>
        /// Starts at DateTime.MinValue so the first WriteProgress call is always far more than 0.2
        /// s later and flushes at once.
        /// </summary>
        private DateTime lastProgressUpdateTime = DateTime.MinValue;

        /// <summary>
        /// Holds messages that arrived since the last flush; it is drained completely on each
        /// flush.
        /// </summary>
        ConcurrentQueue<ProgressMessage> messageQueue = new ConcurrentQueue<ProgressMessage>();
        /// <summary>
        /// Batches progress output: each message is queued, and the queue is written to the
        /// document only when at least 0.2 s have passed since the last flush. The text "!!" is a
        /// flush request: it is not queued itself but forces the queue out regardless of time. E.g.
        /// calls at 0.0 s, 0.1 s and 0.15 s write the first at once; the other two wait for a call
        /// at 0.2 s or later or for "!!". Callers reach it through OnImportMessage on the UI
        /// thread, which the FlowDocument requires.
        /// </summary>
        public void WriteProgress(string message, ProgressMessageType messageType)
        {
            DateTime now = DateTime.Now;

            if (message != "!!")
            {
                messageQueue.Enqueue(new ProgressMessage() { Message = message, Type = messageType });
            }

            TimeSpan ts = now - lastProgressUpdateTime;
            // A queued message is only written when a later call arrives, so a producer should end
            // with "!!" to show its last lines.
            if (ts.TotalSeconds >= 0.2 || message == "!!")
            {
                while (messageQueue.Count > 0)
                {
                    if (messageQueue.TryDequeue(out ProgressMessage m))
                    {
                        Paragraph p = new Paragraph(new Run(m.Message));
                        // Errors are red, warnings orange, and every other type black.
                        if (m.Type == ProgressMessageType.Error)
                        {
                            p.Foreground = System.Windows.Media.Brushes.Red;
                        }
                        else if (m.Type == ProgressMessageType.Warning)
                        {
                            p.Foreground = System.Windows.Media.Brushes.Orange;
                        }
                        else
                        {
                            p.Foreground = System.Windows.Media.Brushes.Black;
                        }

                        ProgressDocument.Blocks.Add(p);
                    }
                }

                lastProgressUpdateTime = now;

                // The document instance never changes, so this notification is what tells bindings
                // that its content grew.
                NotifyPropertyChanged(() => ProgressDocument);
            }
        }
        #endregion
        #region Drag/Drop reorder properties
        /// <summary>
        /// Drag handlers can be created inline; the matching drop handlers need the instance
        /// callback OnDropComplete, which a field initializer cannot reference, so
        /// CreateDropHandlers builds them.
        /// </summary>
        public ListReorderDragHandler<ReportScan> ScanListReorderDragHandler { get; } = new ListReorderDragHandler<ReportScan>();
        public ListReorderDropHandler<ReportScan> ScanListReorderDropHandler { get; private set; }

        public ListReorderDragHandler<ReportArea> AreaListReorderDragHandler { get; } = new ListReorderDragHandler<ReportArea>();
        public ListReorderDropHandler<ReportArea> AreaListReorderDropHandler { get; private set; }

        public ListReorderDragHandler<ReportPlate> PlateListReorderDragHandler { get; } = new ListReorderDragHandler<ReportPlate>();
        public ListReorderDropHandler<ReportPlate> PlateListReorderDropHandler { get; private set; }
        
        #endregion
        #region Public properties (mostly for binding)
        private RangeObservableCollection<ReportLayout> availableLayouts = new RangeObservableCollection<ReportLayout>();
        public RangeObservableCollection<ReportLayout> AvailableLayouts
        {
            get => availableLayouts;
            set => Set(() => AvailableLayouts, ref availableLayouts, value);
        }

        /// <summary>
        /// LoadAvailableConfigurations and DoSaveConfiguration change this collection directly
        /// through the field, so views learn of those edits from the collection's own
        /// notifications.
        /// </summary>
        public RangeObservableCollection<string> availableConfigurations = new RangeObservableCollection<string>();
        public RangeObservableCollection<string> AvailableConfigurations
        {
            get => availableConfigurations;
            set => Set(() => AvailableConfigurations, ref availableConfigurations, value);
        }

        private RangeObservableCollection<ReportScan> availableScans = new RangeObservableCollection<ReportScan>();
        public RangeObservableCollection<ReportScan> AvailableScans
        {
            get => availableScans;
            set => Set(() => AvailableScans, ref availableScans, value);
        }

        private string selectedConfiguration;
        /// <summary>
        /// Loading happens only when the value really changes to a non-empty name; setting null, as
        /// AddReportConfiguration and ClearSettings do, clears the name without touching the
        /// current selections.
        /// </summary>
        public string SelectedConfiguration
        {
            get => selectedConfiguration;
            set
            {
                if (Set(() => SelectedConfiguration, ref selectedConfiguration, value))
                {
                    if (!string.IsNullOrEmpty(selectedConfiguration))
                    {
                        LoadConfiguration(selectedConfiguration);
                    }
                }
            }
        }

        private ReportScan selectedScan;
        public ReportScan SelectedScan
        {
            get => selectedScan;
            set
            {
                Set(() => SelectedScan, ref selectedScan, value);
            }
        }

        private RangeObservableCollection<ReportArea> availableAreas = new RangeObservableCollection<ReportArea>();
        public RangeObservableCollection<ReportArea> AvailableAreas
        {
            get => availableAreas;
            set => Set(() => AvailableAreas, ref availableAreas, value);
        }

        private ReportArea selectedArea;
        public ReportArea SelectedArea
        {
            get => selectedArea;
            set
            {
                Set(() => SelectedArea, ref selectedArea, value);
            }
        }

        private RangeObservableCollection<ReportPlate> availablePlates = new RangeObservableCollection<ReportPlate>();
        public RangeObservableCollection<ReportPlate> AvailablePlates
        {
            get => availablePlates;
            set => Set(() => AvailablePlates, ref availablePlates, value);
        }

        private ReportPlate selectedPlate;
        public ReportPlate SelectedPlate
        {
            get => selectedPlate;
            set
            {
                Set(() => SelectedPlate, ref selectedPlate, value);
            }
        }

        private RangeObservableCollection<string> availableTemplates = new RangeObservableCollection<string>();

        public RangeObservableCollection<string> AvailableTemplates
        {
            get => availableTemplates;
            set => Set(() => AvailableTemplates, ref availableTemplates, value);
        }

        private string selectedTemplate = null;

        public string SelectedTemplate
        {
            get => selectedTemplate;
            set => Set(() => SelectedTemplate, ref selectedTemplate, value);
        }
        #endregion

        #region Drop Handlers
        /// <summary>
        /// Runs after any of the three lists is reordered by drag and drop. Each list is renumbered
        /// 1..n in its visible order, e.g. dragging scan C above A and B gives C=1, A=2, B=3, and
        /// the numbers are then stored for the current layout so the order survives a view switch.
        /// </summary>
        private void OnDropComplete()
        {
            int index = 0;
            foreach (ReportScan scan in AvailableScans)
            {
                scan.ReportIndex = ++index;
            }

            index = 0;
            foreach (ReportArea area in AvailableAreas)
            {
                area.ReportIndex = ++index;
            }

            index = 0;
            foreach (ReportPlate plate in AvailablePlates)
            {
                plate.ReportIndex = ++index;
            }

            if (SelectedLayout != null)
            {
                SaveOrderStateForLayout(SelectedLayout);
            }
        }
        /// <summary>
        /// Called first in the constructor so the drop handler properties are set before any view
        /// binds to them.
        /// </summary>
        public void CreateDropHandlers()
        {
            ScanListReorderDropHandler = new ListReorderDropHandler<ReportScan>(OnDropComplete);
            AreaListReorderDropHandler = new ListReorderDropHandler<ReportArea>(OnDropComplete);
            PlateListReorderDropHandler = new ListReorderDropHandler<ReportPlate>(OnDropComplete);
        }
        #endregion
        #region Commands
        public ICommand AddConfigurationCommand { get; private set; }
        public void DoAddConfiguration(object param)
        {
            AddReportConfiguration();
        }

        public ICommand DeleteConfigurationCommand { get; private set; }
        public void DoDeleteConfiguration(object param)
        {
            DeleteReportConfiguration();
        }

        public ICommand SaveConfigurationCommand { get; private set; }
        /// <summary>
        /// With no configuration selected, the user is asked for a name, which is cleaned if it is
        /// not a valid file name, saved, added to the list and selected. Selecting it runs
        /// LoadConfiguration, which reads back the file just written. With a configuration
        /// selected, that file is overwritten in place.
        /// </summary>
        public void DoSaveConfiguration(object param)
        {
            if (SelectedConfiguration == null)
            {
                RenameItemDialogViewModel vm = new RenameItemDialogViewModel();

                bool? result = ServiceManager.GetService<IWindowManagerService>().ShowDialog("Save Configuration", @"\Views\Images\Toolbar\disk.png", vm);
                if (result.HasValue && result.Value == true)
                {
                    string configName = vm.ItemName;
                    if (!configName.IsValidFilename())
                    {
                        configName = configName.CleanIllegalFileName();
                    }

                    SaveReportConfiguration(configName);

                    availableConfigurations.Add(configName);
                    SelectedConfiguration = configName;
                }
            }
            else
            {
                SaveReportConfiguration(SelectedConfiguration);
            }
        }

        /// <summary>
        /// The name is cleaned again here, so callers passing a raw name still get a valid file
        /// name.
        /// </summary>
        private void SaveReportConfiguration(string configName)
        {
            if (!configName.IsValidFilename())
            {
                configName = configName.CleanIllegalFileName();
            }

            string path = GetConfigurationFilePath(inspection, configName);
            // File.OpenWrite does not truncate an existing file, so without the delete a shorter
            // save would leave old trailing bytes after the new data.
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            using (FileStream stream = File.OpenWrite(path))
            {
                SaveReportConfiguration(stream);
            }
        }

        public ICommand SortScansAZCommand { get; private set; }
        /// <summary>
        /// Sorts scans by name; the parameter must be "Ascending" or "Descending", any other value
        /// leaves the list unchanged. Indices are renumbered 1..n before the list is refilled, so
        /// SaveOrderStateForLayout records the new order when it next runs.
        /// </summary>
        public void DoSortScansAZ(object param)
        {
            List<ReportScan> sorted = null;
            switch (param as string)
            {
                case "Ascending":
                    sorted = availableScans.OrderBy(s => s.Name).ToList();
                    break;
                case "Descending":
                    sorted = availableScans.OrderByDescending(s => s.Name).ToList();
                    break;
            }

            if (sorted != null)
            {
                int index = 0;
                foreach (ReportScan item in sorted)
                {
                    item.ReportIndex = ++index;
                }

                AvailableScans.Clear();
                AvailableScans.AddRange(sorted);
            }
        }

        public ICommand SortScansLocationCommand { get; private set; }
        /// <summary>
        /// Sorts scans by position. The first word picks the primary axis and direction, the second
        /// the tie-break: Up is PositionY descending, Down is PositionY ascending, Right is
        /// PositionX ascending, Left is PositionX descending. E.g. "UpRight" puts the highest Y
        /// first and, among equal Y, the lowest X first. Unknown parameters leave the list
        /// unchanged.
        /// </summary>
        public void DoSortScansLocation(object param)
        {
            List<ReportScan> sorted = null;

            switch (param as string)
            {
                case "UpRight":
                    sorted = availableScans.OrderByDescending(s => s.PositionY).ThenBy(s => s.PositionX).ToList();
                    break;
                case "UpLeft":
                    sorted = availableScans.OrderByDescending(s => s.PositionY).ThenByDescending(s => s.PositionX).ToList();
                    break;
                case "DownRight":
                    sorted = availableScans.OrderBy(s => s.PositionY).ThenBy(s => s.PositionX).ToList();
                    break;
                case "DownLeft":
                    sorted = availableScans.OrderBy(s => s.PositionY).ThenByDescending(s => s.PositionX).ToList();
                    break;
                case "RightUp":
                    sorted = availableScans.OrderBy(s => s.PositionX).ThenByDescending(s => s.PositionY).ToList();
                    break;
                case "RightDown":
                    sorted = availableScans.OrderBy(s => s.PositionX).ThenBy(s => s.PositionY).ToList();
                    break;
                case "LeftUp":
                    sorted = availableScans.OrderByDescending(s => s.PositionX).ThenByDescending(s => s.PositionY).ToList();
                    break;
                case "LeftDown":
                    sorted = availableScans.OrderByDescending(s => s.PositionX).ThenBy(s => s.PositionY).ToList();
                    break;
            }

            if (sorted != null)
            {
                int index = 0;
                foreach (ReportScan item in sorted)
                {
                    item.ReportIndex = ++index;
                }

                AvailableScans.Clear();
                AvailableScans.AddRange(sorted);
            }
        }

        public ICommand SortAreasAZCommand { get; private set; }
        public void DoSortAreasAZ(object param)
        {
            List<ReportArea> sorted = null;
            switch (param as string)
            {
                case "Ascending":
                    sorted = availableAreas.OrderBy(s => s.Name).ToList();
                    break;
                case "Descending":
                    sorted = availableAreas.OrderByDescending(s => s.Name).ToList();
                    break;
            }

            if (sorted != null)
            {
                int index = 0;
                foreach (ReportArea item in sorted)
                {
                    item.ReportIndex = ++index;
                }

                AvailableAreas.Clear();
                AvailableAreas.AddRange(sorted);
            }
        }

        public ICommand SortAreasLocationCommand { get; private set; }
        public void DoSortAreasLocation(object param)
        {

        }

        public ICommand SelectAllScansCommand { get; private set; }
        public void DoSelectAllScans(object param)
        {
            foreach (ReportScan scan in AvailableScans)
            {
                scan.IsChecked = true;
            }
        }

        public ICommand SelectAllAreasCommand { get; private set; }
        public void DoSelectAllAreas(object param)
        {
            foreach (ReportArea area in AvailableAreas)
            {
                area.IsChecked = true;
            }
        }

        public ICommand SelectAllPlatesCommand { get; private set; }
        public void DoSelectAllPlates(object param)
        {
            foreach (ReportPlate plate in AvailablePlates)
            {
                plate.IsChecked = true;
            }
        }

        public ICommand SelectAllViewsCommand { get; private set; }
        /// <summary>
        /// Checks every layout and view in the tree; the scan, area and plate lists are not
        /// touched.
        /// </summary>
        public void DoSelectAllViews(object param)
        {
            foreach (ReportLayout reportLayout in rootInspection.Layouts.Items)
            {
                reportLayout.IsChecked = true;
                foreach (ReportView reportView in reportLayout.Layers.Items)
                {
                    reportView.IsChecked = true;
                }
            }
        }

        public ICommand DeselectAllScansCommand { get; private set; }
        public void DoDeselectAllScans(object param)
        {
            foreach (ReportScan scan in AvailableScans)
            {
                scan.IsChecked = false;
            }
        }

        public ICommand DeselectAllAreasCommand { get; private set; }
        public void DoDeselectAllAreas(object param)
        {
            foreach (ReportArea area in AvailableAreas)
            {
                area.IsChecked = false;
            }
        }

        public ICommand DeselectAllPlatesCommand { get; private set; }
        public void DoDeselectAllPlates(object param)
        {
            foreach (ReportPlate plate in AvailablePlates)
            {
                plate.IsChecked = false;
            }
        }

        public ICommand DeselectAllViewsCommand { get; private set; }
        /// <summary>
        /// Unchecks every layout and view in the tree; the scan, area and plate check states are
        /// left as they are.
        /// </summary>
        public void DoDeselectAllViews(object param)
        {
            foreach (ReportLayout reportLayout in rootInspection.Layouts.Items)
            {
                reportLayout.IsChecked = false;
                foreach (ReportView reportView in reportLayout.Layers.Items)
                {
                    reportView.IsChecked = false;
                }
            }
        }
        #endregion
        private View selectedView;
        public View SelectedView
        {
            get => selectedView;
            set => Set(() => SelectedView, ref selectedView, value);
        }

        private Layout selectedLayout;
        public Layout SelectedLayout
        {
            get => selectedLayout;
            set => Set(() => SelectedLayout, ref selectedLayout, value);
        }

        public ICommand SetSelectedItemCommand { get; private set; }

        /// <summary>
        /// Handles a tree selection. For a ReportView, the previous view's checks and the previous
        /// layout's order are saved before the lists change. Scans and plates are reloaded only
        /// when the layout changes, but areas are reloaded on every view change because their list
        /// is filtered by view. Saved checks and order for the new view and layout are then
        /// applied. Any other parameter saves state and empties the lists.
        /// </summary>
        public void DoSetSelectedItem(object param)
        {
            MouseUtils.SetBusyState();

            if (param is ReportView reportView)
            {
                SelectedReportView = reportView;
                if (SelectedView != reportView.View)
                {
                    if (SelectedView != null)
                    {
                        SaveSelectionStateForView(SelectedView);
                    }

                    if (SelectedLayout != null)
                    {
                        SaveOrderStateForLayout(SelectedLayout);
                    }

                    // Skipping the reload when only the view changes inside the same layout keeps
                    // the scan and plate lists, and their current order, as they are.
                    if (SelectedLayout != reportView.ReportLayout.Layout)
                    {
                        LoadAvailableScans(reportView.ReportLayout, reportView);
                        LoadAvailableAreas(reportView.ReportLayout, reportView);
                        LoadAvailablePlates(reportView.ReportLayout, reportView);
                        SelectedLayout = reportView.ReportLayout.Layout;
                    }

                    LoadAvailableAreas(reportView.ReportLayout, reportView);
                    SelectedView = reportView.View;
                    if (SelectedView != null)
                    {
                        LoadSelectionStateForView(SelectedView);
                        // Reorders the freshly loaded lists by the order stored for this layout,
                        // if any.
                        LoadOrderStateForLayout(SelectedLayout);
                    }
                }
            }
            else
            {
                if (SelectedView != null)
                {
                    SaveSelectionStateForView(SelectedView);
                }

                if (SelectedLayout != null)
                {
                    SaveOrderStateForLayout(SelectedLayout);
                }

                AvailableScans.Clear();
                AvailableAreas.Clear();
                AvailablePlates.Clear();
                SelectedView = null;
                SelectedLayout = null;
            }
        }

        /// <summary>
        /// Remembered so LoadReportConfiguration can reload the lists for the view that is selected
        /// in the tree.
        /// </summary>
        private ReportView SelectedReportView { get; set; }

        private ReportInspection[] inspections;
        public ReportInspection[] Inspections
        {
            get => inspections;
            set => Set(() => Inspections, ref inspections, value);
        }

        private Inspection inspection;
        public Inspection Inspection => inspection;

        private Location asset;
        public Location Asset => asset;

        private string nextButtonText;
        public string NextButtonText
        {
            get => nextButtonText;
            set => Set(() => NextButtonText, ref nextButtonText, value);
        }

        private bool reportGenerationComplete;
        public bool ReportGenerationComplete
        {
            get => reportGenerationComplete;
            set => Set(() => ReportGenerationComplete, ref reportGenerationComplete, value);
        }

        /// <summary>
        /// Layout id to (scan id to ReportIndex); AreaOrder and PlateOrder use the same shape keyed
        /// by area and plate id.
        /// </summary>
        Dictionary<int, Dictionary<int, int>> ScanOrder = new Dictionary<int, Dictionary<int, int>>();
        Dictionary<int, Dictionary<int, int>> AreaOrder = new Dictionary<int, Dictionary<int, int>>();
        Dictionary<int, Dictionary<int, int>> PlateOrder = new Dictionary<int, Dictionary<int, int>>();
        /// <summary>
        /// View id to the checked scans, areas and plates of that view; this is what the renderer
        /// receives.
        /// </summary>
        Dictionary<int, List<SelectedReportItemState>> SelectedItems = new Dictionary<int, List<SelectedReportItemState>>();
        /// <summary>
        /// Ids of the views checked in the tree, captured by SaveCheckedViews.
        /// </summary>
        List<int> SelectedViews = new List<int>();

        private NewReportRenderer reportRenderer;

        /// <summary>
        /// LoadInspection must run before ExpandViews and before any command, since both walk
        /// rootInspection; configurations are listed for this inspection's id.
        /// </summary>
        public GenerateReportWizardDialogViewModel(NewReportRenderer reportRenderer, Location asset, Inspection inspection)
        {
            CreateDropHandlers();

            this.reportRenderer = reportRenderer;
            this.inspection = inspection;
            this.asset = asset;

            // generate the root document
            LoadInspection();
            ExpandViews();
            LoadAvailableTemplates();
            LoadAvailableConfigurations(this.inspection);
            SubscribeEvents();

            NextButtonText = "Generate Report";
        }

        private void SubscribeEvents()
        {
            // Both handlers marshal to the UI thread themselves, so the events may be raised from
            // any thread.
            ServiceManager.GetService<IEventAggregator>().GetEvent<ProgressMessageEvent>().Subscribe(OnImportMessage);
            ServiceManager.GetService<IEventAggregator>().GetEvent<FileProgressEvent>().Subscribe(OnImportFileProgress);
        }

        /// <summary>
        /// Removes the same two handlers that SubscribeEvents added.
        /// </summary>
        private void UnsubscribeEvents()
        {
            ServiceManager.GetService<IEventAggregator>().GetEvent<ProgressMessageEvent>().Unsubscribe(OnImportMessage);
            ServiceManager.GetService<IEventAggregator>().GetEvent<FileProgressEvent>().Unsubscribe(OnImportFileProgress);
        }

        /// <summary>
        /// Only file names are kept, so the template is identified by name; the first one becomes
        /// the default.
        /// </summary>
        private void LoadAvailableTemplates()
        {
            string[] templates = ServiceManager.GetService<IFileManagerService>().ListReportTemplates();
            templates = templates.Select(t => Path.GetFileName(t)).ToArray();
            AvailableTemplates.AddRange(templates);
            if (AvailableTemplates.Count > 0)
            {
                SelectedTemplate = AvailableTemplates[0];
            }
        }

        private void OnImportMessage(ProgressMessageEventArgs obj)
        {
            // this handler might be executed from a different thread
            // so marshal it to the UI thread if necessary
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                WriteProgress(obj.Message, obj.MessageType);
            }), null);
        }

        private void OnImportFileProgress(FileProgressEventArgs obj)
        {
            // this handler might be executed from a different thread
            // so marshal it to the UI thread if necessary
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                WriteFileProgress(obj.Progress);
            }), null);
        }

        private double fileProgress = 0;
        public double FileProgress
        {
            get => fileProgress;
            set => Set(() => FileProgress, ref fileProgress, value);
        }

        private bool isProgressIndeterminate = false;
        public bool IsProgressIndeterminate
        {
            get => isProgressIndeterminate;
            set => Set(() => IsProgressIndeterminate, ref isProgressIndeterminate, value);
        }

        /// <summary>
        /// A negative value switches the bar to indeterminate and shows 0; the next non-negative
        /// value clears that flag and is shown as is. E.g. -1 gives indeterminate, then 0.4 gives a
        /// normal bar at 0.4.
        /// </summary>
        public void WriteFileProgress(double progress)
        {
            if (progress < 0)
            {
                FileProgress = 0;
                IsProgressIndeterminate = true;
                return;
            }
            else if (IsProgressIndeterminate)
            {
                IsProgressIndeterminate = false;
            }

            FileProgress = progress;
        }

        private WizardPage selectedPage;

        public WizardPage SelectedPage
        {
            get => selectedPage;
            set
            {
                // Set returns true only on a real change, so reselecting the same page does not
                // start a second build. Entering "reportProgress" first pushes the visible checks
                // and order into the dictionaries, then starts the build.
                if (Set(() => SelectedPage, ref selectedPage, value) && SelectedPage.Name == "reportProgress")
                {
                    SaveCheckedViews();
                    if (SelectedView != null)
                    {
                        SaveSelectionStateForView(SelectedView);
                        SaveOrderStateForLayout(SelectedLayout);
                    }

                    BuildReportAsync();
                }
            }
        }

        /// <summary>
        /// Stays null until BuildReportAsync has finished.
        /// </summary>
        public Aspose.Words.Document GeneratedReport { get; private set; }

        private async void BuildReportAsync()
        {
            // The renderer is given only the per-view selections and the template name;
            // ReportGenerationComplete becomes true after it returns.
            GeneratedReport = await reportRenderer.BuildReport(SelectedItems, SelectedTemplate);
            ReportGenerationComplete = true;
        }

        ReportInspection rootInspection;

        /// <summary>
        /// Rebuilds SelectedViews from scratch with the id of each checked view in the tree.
        /// </summary>
        private void SaveCheckedViews()
        {
            SelectedViews.Clear();
            foreach (ReportLayout lo in rootInspection.Layouts.Items)
            {
                foreach (ReportView v in lo.Layers.Items)
                {
                    if (v.IsChecked)
                    {
                        SelectedViews.Add(v.View.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Sets each view's check from SelectedViews: listed ids become checked and all others
        /// unchecked. Layout checks are not changed.
        /// </summary>
        private void LoadCheckedViews()
        {
            foreach (ReportLayout lo in rootInspection.Layouts.Items)
            {
                foreach (ReportView v in lo.Layers.Items)
                {
                    if (SelectedViews.Contains(v.View.Id))
                    {
                        v.IsChecked = true;
                    }
                    else
                    {
                        v.IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the tree root for this inspection: each layout becomes a ReportLayout and each of
        /// its views a ReportView, with the view's layers loaded before wrapping. The root is
        /// exposed as a one-element Inspections array for binding.
        /// </summary>
        private void LoadInspection()
        {
            rootInspection = new ReportInspection(inspection, asset);
            using (LayoutController alc = new LayoutController())
            {
                IEnumerable<Layout> layouts = alc.ListLayouts(inspection);
                foreach (Layout layout in layouts)
                {
                    ReportLayout reportLayout = new ReportLayout(rootInspection, layout, null);
                    rootInspection.Layouts.AddItem(reportLayout);

                    IEnumerable<View> views = alc.ListViews(layout);
                    foreach (View view in views)
                    {
                        view.ViewLayers = alc.ListViewLayers(view);

                        ReportView reportView = new ReportView(reportLayout, view);
                        reportLayout.Layers.AddItem(reportView);
                    }
                }
            }

            Inspections = new ReportInspection[] { rootInspection };
        }

        private void ExpandViews()
        {
            rootInspection.IsExpanded = true;
            foreach (ReportLayout lo in rootInspection.Layouts.Items)
            {
                lo.IsExpanded = true;
                foreach (ReportView v in lo.Layers.Items)
                {
                    v.IsExpanded = true;
                }
            }
        }
        /// <summary>
        /// Builds ReportLayout wrappers for the inspection's layouts, without views, and replaces
        /// AvailableLayouts with them.
        /// </summary>
        private void LoadAvailableLayouts(Inspection inspection)
        {
            List<ReportLayout> layouts = new List<ReportLayout>();
            using (LayoutController alc = new LayoutController())
            {
                IEnumerable<Layout> inspectionLayouts = alc.ListLayouts(inspection);
                foreach (Layout layout in inspectionLayouts)
                {
                    ReportLayout reportLayout = new ReportLayout(rootInspection, layout, null);
                    layouts.Add(reportLayout);
                }
            }
            availableLayouts.Clear();
            availableLayouts.AddRange(layouts);
        }

        /// <summary>
        /// Creates one ReportScan for each scan entry of the layout, fetching the scan by the
        /// entry's ScanId, and replaces the list contents.
        /// </summary>
        private void LoadAvailableScans(ReportLayout reportLayout, ReportView reportView)
        {
            List<ReportScan> scans = new List<ReportScan>();
            using (LayoutController alc = new LayoutController())
            using (ScanController sc = new ScanController())
            {
                IEnumerable<ScanLayoutInfo> scanLayoutInfos = alc.ListScanLayoutInfos(reportLayout.Layout);

                foreach (ScanLayoutInfo scanLayoutInfo in scanLayoutInfos)
                {
                    Scan s = sc.GetScan(scanLayoutInfo.ScanId);
                    ReportScan rs = new ReportScan(reportView, reportLayout, s, scanLayoutInfo);
                    scans.Add(rs);
                }
            }
            availableScans.Clear();
            AvailableScans.AddRange(scans);
        }

        private void LoadAvailableAreas(ReportLayout reportLayout, ReportView reportView)
        {
            List<ReportArea> areas = new List<ReportArea>();
            using (ShapeController shc = new ShapeController())
            {
                IEnumerable<Area> layoutAreas = shc.ListAreas(reportLayout.Layout);
                foreach (Area area in layoutAreas)
                {
                    // Areas with ViewId 0 are listed for every view of the layout; all others only
                    // for the view whose id they carry.
                    if (area.ViewId == 0 || area.ViewId == reportView.View.Id)
                    {
                        ReportArea ra = new ReportArea(reportView, reportLayout, area);
                        areas.Add(ra);
                    }
                }
            }
            availableAreas.Clear();
            availableAreas.AddRange(areas);
        }

        private void LoadAvailablePlates(ReportLayout reportLayout, ReportView reportView)
        {
            List<ReportPlate> plates = new List<ReportPlate>();
            using (PlateController pc = new PlateController())
            {
                IEnumerable<PlateInfo> plateInfos = pc.ListPlates(reportLayout.Layout);
                foreach (PlateInfo plateInfo in plateInfos)
                {
                    ReportPlate rp = new ReportPlate(reportView, reportLayout, plateInfo);
                    plates.Add(rp);
                }
            }
            availablePlates.Clear();    
            // Plates always start in PlateName order; any stored order is applied later by
            // LoadOrderStateForLayout.
            availablePlates.AddRange(plates.OrderBy(p => p.PlateName).ToList());
        }

        /// <summary>
        /// Replaces the stored list for this view with its checked items. Each entry carries a type
        /// tag (Scan, Area or PlateInfo) as well as the id, because a scan, an area and a plate may
        /// share the same id number.
        /// </summary>
        private void SaveSelectionStateForView(View view)
        {
            if (!SelectedItems.ContainsKey(view.Id))
            {
                SelectedItems.Add(view.Id, new List<SelectedReportItemState> { });
            }
            SelectedItems[view.Id].Clear();

            foreach (var scan in AvailableScans)
            {
                if (scan.IsChecked)
                {
                    SelectedItems[view.Id].Add(new SelectedReportItemState(typeof(Scan), scan.Scan.Id));
                }
            }
            foreach (var area in AvailableAreas)
            {
                if (area.IsChecked)
                {
                    SelectedItems[view.Id].Add(new SelectedReportItemState(typeof(Area), area.Area.Id));
                }
            }

            foreach (var plate in AvailablePlates)
            {
                if (plate.IsChecked)
                {
                    SelectedItems[view.Id].Add(new SelectedReportItemState(typeof(PlateInfo), plate.Plate.Id));
                }
            }
        }

        /// <summary>
        /// Records each visible item's ReportIndex under this layout. Entries are overwritten or
        /// added, never removed, so ids not in the current lists keep their old index. Areas come
        /// from per-view lists but share one map per layout.
        /// </summary>
        private void SaveOrderStateForLayout(Layout layout)
        {
            if (!ScanOrder.ContainsKey(layout.Id))
            {
                ScanOrder.Add(layout.Id, new Dictionary<int, int> { });
            }

            foreach (var scan in AvailableScans)
            {
                ScanOrder[layout.Id][scan.Scan.Id] = scan.ReportIndex;
            }

            if (!AreaOrder.ContainsKey(layout.Id))
            {
                AreaOrder.Add(layout.Id, new Dictionary<int, int> { });
            }

            foreach (var area in AvailableAreas)
            {
                AreaOrder[layout.Id][area.Area.Id] = area.ReportIndex;
            }

            if (!PlateOrder.ContainsKey(layout.Id))
            {
                PlateOrder.Add(layout.Id, new Dictionary<int, int> { });
            }

            foreach (var plate in AvailablePlates)
            {
                PlateOrder[layout.Id][plate.Plate.Id] = plate.ReportIndex;
            }
        }

        /// <summary>
        /// For each list that has stored order, items with a stored id take that index, others keep
        /// their current ReportIndex, and the list is rebuilt sorted by index. OrderBy is stable,
        /// so equal indices keep their current relative order. E.g. stored {5:2, 7:1} turns [scan
        /// 5, scan 7] into [scan 7, scan 5]. A null layout does nothing.
        /// </summary>
        private void LoadOrderStateForLayout(Layout layout)
        {
            if (layout != null)
            {
                if (ScanOrder.ContainsKey(layout.Id))
                {
                    Dictionary<int, int> order = ScanOrder[layout.Id];
                    foreach (var scan in AvailableScans)
                    {
                        if (order.ContainsKey(scan.Scan.Id))
                        {
                            scan.ReportIndex = order[scan.Scan.Id];
                        }
                    }

                    List<ReportScan> x = AvailableScans.OrderBy(s => s.ReportIndex).ToList();
                    AvailableScans.Clear();
                    AvailableScans.AddRange(x);
                }
                
                if (AreaOrder.ContainsKey(layout.Id))
                {
                    Dictionary<int, int> order = AreaOrder[layout.Id];
                    foreach (var area in AvailableAreas)
                    {
                        if (order.ContainsKey(area.Area.Id))
                        {
                            area.ReportIndex = order[area.Area.Id];
                        }
                    }

                    List<ReportArea> x = AvailableAreas.OrderBy(s => s.ReportIndex).ToList();
                    AvailableAreas.Clear();
                    AvailableAreas.AddRange(x);
                }

                if (PlateOrder.ContainsKey(layout.Id))
                {
                    Dictionary<int, int> order = PlateOrder[layout.Id];
                    foreach (var plate in AvailablePlates)
                    {
                        if (order.ContainsKey(plate.Plate.Id))
                        {
                            plate.ReportIndex = order[plate.Plate.Id];
                        }
                    }

                    List<ReportPlate> x = AvailablePlates.OrderBy(s => s.ReportIndex).ToList();
                    AvailablePlates.Clear();
                    AvailablePlates.AddRange(x);
                }
            }
        }

        /// <summary>
        /// The view must already have an entry in SelectedItems; LoadSelectionStateForView checks
        /// this before calling. The search is linear over that view's entries.
        /// </summary>
        private bool SelectedItemsContainsItem(View view, Type itemType, int id)
        {
            foreach (var a in SelectedItems[view.Id])
            {
                if (a.SelectedItemType == itemType && a.SelectedItemId == id) return true;
            }
            return false;
        }

        /// <summary>
        /// A view with saved state gets each item checked only if saved with matching type and id;
        /// a null view or one without saved state gets every item unchecked.
        /// </summary>
        private void LoadSelectionStateForView(View view)
        {
            if (view != null && SelectedItems.ContainsKey(view.Id))
            {
                foreach (var scan in AvailableScans)
                {
                    scan.IsChecked = SelectedItemsContainsItem(view, typeof(Scan), scan.Scan.Id);
                }

                foreach (var area in AvailableAreas)
                {
                    area.IsChecked = SelectedItemsContainsItem(view, typeof(Area), area.Area.Id);
                }

                foreach (var plate in AvailablePlates)
                {
                    plate.IsChecked = SelectedItemsContainsItem(view, typeof(PlateInfo), plate.Plate.Id);
                }
            }
            else
            {
                foreach (var scan in AvailableScans)
                {
                    scan.IsChecked = false;
                }

                foreach (var area in AvailableAreas)
                {
                    area.IsChecked = false;
                }

                foreach (var plate in AvailablePlates)
                {
                    plate.IsChecked = false;
                }
            }
        }

        string GetConfigurationFilePath(Inspection inspection, string name)
        {
            // Same "{inspection id}_{name}.config" form that CONFIG_NAME_PATTERN parses and that
            // DeleteReportConfiguration and LoadConfiguration build inline.
            return Path.Combine(ServiceManager.GetService<IFileManagerService>().ReportsPath, $"{inspection.Id}_{name}.config");
        }

        /// <summary>
        /// Lists configuration names for this inspection by parsing every file name in the reports
        /// folder; files that do not match the pattern or carry another inspection's id are
        /// skipped. E.g. "12_Weekly.config" with inspection 12 adds "Weekly".
        /// </summary>
        private void LoadAvailableConfigurations(Inspection inspection)
        {
            availableConfigurations.Clear();
            foreach (var path in Directory.GetFiles(ServiceManager.GetService<IFileManagerService>().ReportsPath))
            {
                Match m = Regex.Match(Path.GetFileName(path), CONFIG_NAME_PATTERN);
                if (m.Success)
                {
                    if (m.Groups["id"].Value == this.inspection.Id.ToString())
                    {
                        availableConfigurations.Add(m.Groups["name"].Value);
                    }
                }
            }
            NotifyPropertyChanged(() => AvailableConfigurations);
        }

        /// <summary>
        /// The visible checks and order are pushed into the dictionaries first so the file reflects
        /// what the user sees. Seven objects are then written in a fixed order: inspection id,
        /// checked views, selections, template, scan, area and plate order. LoadReportConfiguration
        /// reads them positionally, so any change here must be mirrored there.
        /// </summary>
        private void SaveReportConfiguration(Stream saveStream)
        {
            SaveCheckedViews();
            if (SelectedView != null)
            {
                SaveSelectionStateForView(SelectedView);
            }

            if (SelectedLayout != null)
            {
                SaveOrderStateForLayout(SelectedLayout);
            }

            BinaryFormatter ser = new BinaryFormatter();
            ser.Serialize(saveStream, inspection.Id);
            ser.Serialize(saveStream, SelectedViews);
            ser.Serialize(saveStream, SelectedItems);
            ser.Serialize(saveStream, SelectedTemplate);
            ser.Serialize(saveStream, ScanOrder);
            ser.Serialize(saveStream, AreaOrder);
            ser.Serialize(saveStream, PlateOrder);
        }

        private void LoadReportConfiguration(Stream loadStream)
        {
            try
            {
                BinaryFormatter ser = new BinaryFormatter();
                ser.Binder = new ReportConfigurationBinder();
                // Reads from the start of the stream; the first object, the inspection id, is read
                // and discarded.
                loadStream.Seek(0, SeekOrigin.Begin);
                ser.Deserialize(loadStream);
                // Fields are replaced one by one, so if a later object fails, the fields already
                // assigned keep the loaded values.
                SelectedViews = (List<int>)ser.Deserialize(loadStream);
                SelectedItems = (Dictionary<int, List<SelectedReportItemState>>)ser.Deserialize(loadStream);
                SelectedTemplate = (string)ser.Deserialize(loadStream);
                ScanOrder = (Dictionary<int, Dictionary<int, int>>)ser.Deserialize(loadStream);
                AreaOrder = (Dictionary<int, Dictionary<int, int>>)ser.Deserialize(loadStream);
                PlateOrder = (Dictionary<int, Dictionary<int, int>>)ser.Deserialize(loadStream);

                // After the state is replaced, the tree checks and the lists for the remembered
                // view are rebuilt, so old check flags are dropped before the saved selections and
                // order are applied.
                LoadCheckedViews();
                if (SelectedReportView != null)
                {
                    LoadAvailableScans(SelectedReportView.ReportLayout, SelectedReportView);
                    LoadAvailableAreas(SelectedReportView.ReportLayout, SelectedReportView);
                    LoadAvailablePlates(SelectedReportView.ReportLayout, SelectedReportView);
                }
                else
                {
                    AvailableScans.Clear();
                    AvailableAreas.Clear();
                    AvailablePlates.Clear();
                }

                if (SelectedView != null)
                {
                    LoadSelectionStateForView(SelectedView);
                }

                if (SelectedLayout != null)
                {
                    LoadOrderStateForLayout(SelectedLayout);
                }
            }
            catch (Exception)
            {
                ServiceManager.GetService<IWindowManagerService>().ShowWarning("Unable to load selected preset");
            }
        }

        /// <summary>
        /// Resolves each serialized type name and returns it only if it, or the element type of an
        /// array of it, is in AllowedTypes; anything else throws SerializationException, which
        /// LoadReportConfiguration turns into its warning.
        /// </summary>
        private sealed class ReportConfigurationBinder : SerializationBinder
        {
            /// <summary>
            /// Lists the types making up the seven saved objects. The KeyValuePair types and arrays
            /// cover how lists and dictionaries store their contents, the int equality comparer is
            /// stored by each dictionary, and UnitySerializationHolder carries the Type values used
            /// as item type tags.
            /// </summary>
            private static readonly HashSet<Type> AllowedTypes = new HashSet<Type>
            {
                typeof(int),
                typeof(string),
                typeof(SelectedReportItemState),
                typeof(List<int>),
                typeof(List<SelectedReportItemState>),
                typeof(Dictionary<int, int>),
                typeof(Dictionary<int, List<SelectedReportItemState>>),
                typeof(Dictionary<int, Dictionary<int, int>>),
                typeof(KeyValuePair<int, int>),
                typeof(KeyValuePair<int, List<SelectedReportItemState>>),
                typeof(KeyValuePair<int, Dictionary<int, int>>),
                EqualityComparer<int>.Default.GetType(),
                typeof(object).Assembly.GetType("System.UnitySerializationHolder"),
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType($"{typeName}, {assemblyName}", false);
                // Arrays are judged by their element type, so e.g. KeyValuePair<int, int>[] passes
                // because KeyValuePair<int, int> is listed.
                Type elementType = type != null && type.IsArray ? type.GetElementType() : type;

                if (elementType == null || !AllowedTypes.Contains(elementType))
                {
                    throw new SerializationException($"Unexpected type in report configuration: {typeName}");
                }

                return type;
            }
        }

        /// <summary>
        /// Starts a new configuration: the name is cleared and the template reset, but the current
        /// selections stay, so the next save prompts for a name and stores them under it.
        /// </summary>
        private void AddReportConfiguration()
        {
            SelectedConfiguration = null;
            if (AvailableTemplates.Count > 0)
            {
                SelectedTemplate = AvailableTemplates[0];
            }
        }

        /// <summary>
        /// Deletes the selected configuration's file if present and its list entry, then clears the
        /// selections while keeping the loaded lists.
        /// </summary>
        private void DeleteReportConfiguration()
        {
            string path = Path.Combine(ServiceManager.GetService<IFileManagerService>().ReportsPath, $"{inspection.Id}_{SelectedConfiguration}.config");
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            availableConfigurations.Remove(SelectedConfiguration);
            ClearSettings(false);
        }

        /// <summary>
        /// SelectedView is nulled before LoadSelectionStateForView so that call unchecks every
        /// item, and the tree is then fully unchecked by ClearCheckedLayouts. The order
        /// dictionaries are kept, so LoadOrderStateForLayout still re-sorts by stored order. The
        /// template falls back to the first available one.
        /// </summary>
        private void ClearSettings(bool clearAvailable = true)
        {
            SelectedConfiguration = null;
            SelectedItems.Clear();
            SelectedView = null;
            SelectedTemplate = null;
            LoadSelectionStateForView(SelectedView);
            LoadOrderStateForLayout(SelectedLayout);
            LoadCheckedViews();
            ClearCheckedLayouts();

            if (AvailableTemplates.Count > 0)
            {
                SelectedTemplate = AvailableTemplates[0];
            }

            if (clearAvailable)
            {
                AvailableScans.Clear();
                AvailableAreas.Clear();
                AvailablePlates.Clear();
            }
        }

        private void ClearCheckedLayouts()
        {
            // Walks every inspection in the tree and unchecks each layout and each of its views.
            foreach (ReportInspection ins in Inspections)
            {
                foreach (ReportLayout lo in ins.Layouts.Items)
                {
                    lo.IsChecked = false;
                    foreach (ReportView v in lo.Layers.Items)
                    {
                        v.IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when no file exists for the name, leaving the current state as it is.
        /// </summary>
        private void LoadConfiguration(string configurationName)
        {
            string path = Path.Combine(ServiceManager.GetService<IFileManagerService>().ReportsPath, $"{inspection.Id}_{configurationName}.config");
            if (File.Exists(path))
            {
                using (FileStream fs = File.OpenRead(path))
                {
                    LoadReportConfiguration(fs);
                }
            }
        }
    }
}
