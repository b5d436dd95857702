/*
 * Drives a multi-page import wizard. The user picks an importer, source files or a folder, a
 * target layout (an existing one or a new name) and tiling and sort options, and the wizard then
 * starts the import and shows its progress. Most setters recompute the visibility and validity
 * flags the pages bind to. Changes to the layout or the sources call ResetOptions, so an
 * importer's own options view model can recompute. Reaching the "importProgress" page hands the
 * inspection and the chosen layout to the import manager service, while progress text and file
 * progress arrive through aggregated events and are marshalled to the dispatcher. Finishing writes
 * the user's view choices in LayerViewBindings as view layers and publishes an import-completed
 * event.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Wizard;
using ZENRITIX.Core.Events;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.Services;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.LicenseServer.Data;
using Milabex.Collections;
using Milabex.WPF.Services;

namespace ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards
{
    public class ImportDataWizardDialogViewModel : DialogViewModel
    {
        /// <summary>
        /// Windows Forms dialogs created once in ConfigureDialogs and then reused, so Filter,
        /// Multiselect, InitialDirectory and SelectedPath keep their last values between openings.
        /// </summary>
        System.Windows.Forms.OpenFileDialog openFileDialog;
        System.Windows.Forms.FolderBrowserDialog openFolderDialog;
        private Inspection inspection;
        /// <summary>
        /// Layout the import targets. It starts as the constructor's layout and is replaced
        /// whenever an existing layout is selected. StartImport and CheckCustomOrigin read it.
        /// </summary>
        private Layout defaultLayout;
        private bool importCompleted = false;
        private string nextButtonText = "Next";
        private WizardPage selectedPage;
        private ImportResult importResult;
        private double fileProgress = 0.0;
        private bool isProgressIndeterminate = false;
        private Cursor cursor;
        private UserControl importOptionsContent;
        private bool allowCustomOrigin = true;
        private bool showNextOnImportOptions = false;
        private bool showFinishOnImportOptions = true;
        private IImportService selectedImporter;
        private Layout selectedLayout;
        private string newLayoutName;
        private bool automaticallyTileScans;
        private bool automaticallyTileScansVisible = true;
        private bool includeSubfolders = false;
        private bool tilingOptionsVisible = false;
        private bool createNewLayout;
        private bool importerConfigurationComplete = false;
        private bool selectLayoutVisible = true;
        private bool layoutNameVisible = false;
        private bool layoutCustomOrigin = false;
        private bool sortByFileName = true;
        private bool sortByCreateDate = false;
        private bool sortDescending = false;
        private bool tileRepeat = false;
        private double tileRepeatCount;
        private double tileOverlapX;
        private double tileOverlapY;
        private bool overlapUnitMM = false;
        private bool overlapUnitInch;
        /// <summary>
        /// Matches the first entry that LoadAvailableTileDirections offers.
        /// </summary>
        private string tileDirection = "Horizontal";
        private bool layoutOptionsVisible = false;
        private bool importerSelected = false;
        private bool sourceFilesSelected = false;
        private bool sourceFolderVisible = false;
        private string sourceFolder;
        private bool sourceFileVisible = true;
        private string sourceFile;
        private bool specificFileImport = true;
        private bool allowFolders;
        private bool allowTiling;
        private string[] sourceFiles;
        /// <summary>
        /// Each entry pairs an imported data source and scan group with the view the user chose for
        /// it. CreateViewLayers turns the entries into view layers, and the
        /// Add/RemoveViewToLayerBinding methods keep their view lists in step.
        /// </summary>
        public RangeObservableCollection<LayerViewBinding> LayerViewBindings { get; } = new RangeObservableCollection<LayerViewBinding>();

        /// <summary>
        /// ConfigureDialogs must run before the importer and layout loads, because the
        /// SelectedImporter setter writes openFileDialog.Filter. Importers load before layouts, so
        /// when LoadAvailableLayouts sets SelectedLayout, the setter sees a null SelectedImporter
        /// and starts AllowCustomOrigin as true.
        /// </summary>
        public ImportDataWizardDialogViewModel(Inspection inspection, Layout layout)
        {
            this.inspection = inspection;
            this.defaultLayout = layout;

            ConfigureDialogs();
            LoadAvailableImporters();
            LoadAvailableLayouts();
            LoadAvailableTileDirections();
            SubscribeEvents();
        }

        /// <summary>
        /// Both handlers only post their work to the application dispatcher, so the progress
        /// document and bound properties are changed on the UI thread.
        /// </summary>
        private void SubscribeEvents()
        {
            ServiceManager.GetService<Core.Events.IEventAggregator>().GetEvent<ProgressMessageEvent>().Subscribe(OnImportMessage);
            ServiceManager.GetService<Core.Events.IEventAggregator>().GetEvent<FileProgressEvent>().Subscribe(OnImportFileProgress);
        }

        /// <summary>
        /// Reads the layout's "CustomOriginX" and "CustomOriginY" global settings, each defaulting
        /// to 0. This method can only turn AllowCustomOrigin off and never turns it on, so callers
        /// set it to the importer's capability first.
        /// </summary>
        private void CheckCustomOrigin()
        {
            using (ConfigurationController cc = new ConfigurationController())
            {
                // With no target layout there is nothing to read settings for, so the custom
                // origin option is disabled.
                if (defaultLayout == null)
                {
                    AllowCustomOrigin = false;
                    return;
                }

                double originX = cc.GetGlobalSettingValueOrDefault<double>("CustomOriginX", defaultLayout.Id, 101, 0);
                double originY = cc.GetGlobalSettingValueOrDefault<double>("CustomOriginY", defaultLayout.Id, 101, 0);

                // Both values must be zero to disable the option. For example, X=0 and Y=0 disable
                // it, while X=5 and Y=0 leave AllowCustomOrigin as it was.
                if (originX == 0 && originY == 0)
                {
                    AllowCustomOrigin = false;
                }
            }
        }

        public Layout DefaultLayout { get { return defaultLayout; } }

        public bool ImportCompleted { get { return importCompleted; } set { Set(() => ImportCompleted, ref importCompleted, value); } }

        public WizardPage SelectedPage
        {
            get { return selectedPage; }
            // Reacts only when the page actually changes. The "layoutOptions" page relabels the
            // Next button as "Import", and entering "importProgress" starts the import.
            set
            {
                if (Set(() => SelectedPage, ref selectedPage, value))
                {
                    if (SelectedPage.Name == "layoutOptions")
                    {
                        NextButtonText = "Import";
                    }
                    else
                    {
                        NextButtonText = "Next";
                    }

                    if (SelectedPage.Name == "importProgress")
                    {
                        // The start line is posted to the dispatcher and so is written later, but
                        // StartImport is called at once on the current thread.
                        string startMessage = $"Import started @ {DateTime.Now.ToString()}";
                        
                        Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            WriteProgress(startMessage, ProgressMessageType.Information);
                        }));
                        StartImport();
                    }
                }
            }
        }

        /// <summary>
        /// Passes only the inspection and defaultLayout. defaultLayout is whichever existing layout
        /// was last selected, or the constructor's layout if none was.
        /// </summary>
        private void StartImport()
        {
            ServiceManager.GetService<IImportManagerService>().ImportData(inspection, defaultLayout);
        }

        /// <summary>
        /// For every binding, removes any existing layer for its data source and scan group, then
        /// adds a layer for the chosen view. Running it again replaces layers instead of
        /// duplicating them. When it is done, it notifies listeners that the result layout's views
        /// changed.
        /// </summary>
        private void CreateViewLayers()
        {
            using (LayoutController lc = new LayoutController())
            {
                foreach (LayerViewBinding b in LayerViewBindings)
                {
                    lc.RemoveViewLayer(b.DataSourceName, b.ScanGroup);

                    // A null view or a view whose Id is 0 adds nothing, so that binding is left
                    // with no layer at all after the removal above.
                    if (b.SelectedView != null && b.SelectedView.Id != 0)
                    {
                        ViewLayer layer = new ViewLayer()
                        {
                            GateName = b.DataSourceName,
                            MeasurementType = b.MeasurementType,
                            ViewId = b.SelectedView.Id,
                            ScanGroupId = b.ScanGroup.Id
                        };

                        lc.AddViewLayer(layer);
                    }
                }
            }

            // Dereferences ImportResult, so this must only run once a result has been set.
            ServiceManager.GetService<Core.Events.IEventAggregator>().GetEvent<LayoutViewsModifiedEvent>().Publish(new LayoutViewEventArgs(ImportResult.Layout, null));
        }

        /// <summary>
        /// Asks for a name and adds a new view with it to the layout the data was imported into.
        /// </summary>
        public View CreateNewView()
        {
            // Without an import result there is no layout to attach the view to, so null is
            // returned before any dialog is shown.
            if (ImportResult == null || ImportResult.Layout == null)
                return null;

            var dialog = new ViewModels.Dialogs.RenameItemDialogViewModel();
            // Cancelling the name dialog returns null and creates nothing.
            if (ServiceManager.GetService<Core.Services.IWindowManagerService>().ShowDialog("New view", "", dialog) != true)
                return null;

            using (LayoutController lc = new LayoutController())
            {
                // New views take the name typed in the dialog and use the Minimum blend mode,
                // stored as its integer value.
                View view = new View() { LayoutId = ImportResult.Layout.Id, Name = dialog.ItemName, CompositionMode = (int)ZENRITIX.CoreModules.Graphics.BlendMode.Minimum };
                lc.AddView(view);
                return view;
            }
        }

        public ImportResult ImportResult
        {
            get { return importResult; }
            set
            {
                Set(() => ImportResult, ref importResult, value);
            }
        }

        /// <summary>
        /// Adds a newly created view to every other binding of the same scan group and re-sorts
        /// each list, so the view also becomes selectable there. The excluded binding is skipped.
        /// </summary>
        public void AddViewToLayerBinding(View view, string scanGroupName, LayerViewBinding exclude)
        {
            foreach (LayerViewBinding binding in LayerViewBindings)
            {
                if (binding != exclude && binding.ScanGroupName == scanGroupName) {
                    binding.AvailableViewsInternal.Add(view);
                    binding.SortViews();
                }
            }
        }

        /// <summary>
        /// Removes a view from all layers except the one specified
        /// </summary>
        public void RemoveViewFromLayerBinding(View view, string scanGroupName, LayerViewBinding exclude)
        {
            foreach (LayerViewBinding binding in LayerViewBindings)
            {
                if (binding != exclude && binding.ScanGroupName == scanGroupName) {
                    binding.AvailableViewsInternal.Remove(view);
                    binding.SortViews();
                }
            }
        }

        public string NextButtonText { get { return nextButtonText; } set { Set(() => NextButtonText, ref nextButtonText, value); } }

        /// <summary>
        /// Publishers may raise this off the UI thread; the message is written through the
        /// dispatcher.
        /// </summary>
        private void OnImportMessage(ProgressMessageEventArgs obj)
        {
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                WriteProgress(obj.Message, obj.MessageType);
            }));
        }

        /// <summary>
        /// Same marshalling as OnImportMessage, for the per-file progress value.
        /// </summary>
        private void OnImportFileProgress(FileProgressEventArgs obj)
        {
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                WriteFileProgress(obj.Progress);
            }));
        }

        public double FileProgress { get { return fileProgress; } set { Set(() => FileProgress, ref fileProgress, value); } }

        public bool IsProgressIndeterminate { get { return isProgressIndeterminate; } set { Set(() => IsProgressIndeterminate, ref isProgressIndeterminate, value); } }

        /// <summary>
        /// A negative value switches the bar to indeterminate with FileProgress at 0; for example,
        /// -1 gives an indeterminate bar. Any non-negative value clears indeterminate mode and is
        /// stored as given, with no upper clamp.
        /// </summary>
        public void WriteFileProgress(double progress)
        {
            if (progress < 0)
            {
                FileProgress = 0;
                IsProgressIndeterminate = true;
                return;
            }

            if (IsProgressIndeterminate)
            {
                IsProgressIndeterminate = false;
            }

            this.FileProgress = progress;
        }

        public Cursor Cursor { get { return cursor; } set { Set(() => Cursor, ref cursor, value); } }

        /// <summary>
        /// Starts at MinValue so the first WriteProgress call always flushes.
        /// </summary>
        DateTime lastProgressUpdateTime = DateTime.MinValue;

        /// <summary>
        /// Holds messages that arrive within the throttle window until the next flush.
        /// </summary>
        ConcurrentQueue<ProgressMessage> messageQueue = new ConcurrentQueue<ProgressMessage>();

        public FlowDocument ProgressDocument { get; } = new FlowDocument();

        /// <summary>
        /// Queues the message and flushes the queue into ProgressDocument at most once every 0.2
        /// seconds. Each message becomes a paragraph coloured by its type. Messages held back by
        /// the throttle appear only when a later call flushes.
        /// </summary>
        public void WriteProgress(string message, ProgressMessageType messageType)
        {
            var currentTime = DateTime.Now;

            // The "!!" marker is never shown. It only forces a flush that ignores the throttle.
            if (message != "!!")
            {
                messageQueue.Enqueue(new ProgressMessage() { Message = message, Type = messageType });
            }

            // For example, after a flush at t=0, a message at t=0.1 s is only queued, and a call
            // at t=0.25 s writes both messages.
            if ((currentTime - lastProgressUpdateTime).TotalSeconds < 0.2 && message != "!!")
            {
                return;
            }

            while (messageQueue.Count > 0)
            {
                ProgressMessage m;

                if (messageQueue.TryDequeue(out m))
                {
                    Paragraph p = new Paragraph(new Run(m.Message));

                    // Errors are red, warnings orange and every other type black.
                    if (m.Type == ProgressMessageType.Error)
                    {
                        p.Foreground = System.Windows.Media.Brushes.Red;
                    } else if (m.Type == ProgressMessageType.Warning)
                    {
                        p.Foreground = System.Windows.Media.Brushes.Orange;
                    } else
                    {
                        p.Foreground = System.Windows.Media.Brushes.Black;
                    }

                    ProgressDocument.Blocks.Add(p);
                }
            }

            // The window restarts only after a real flush, never on a throttled call.
            lastProgressUpdateTime = currentTime;

            // Raised even though the document instance never changes, so anything bound to
            // ProgressDocument is notified after each flush.
            NotifyPropertyChanged(() => ProgressDocument);
        }

        /// <summary>
        /// The importer's own configuration control. When there is none, the import options page
        /// shows Finish. When there is one, it shows Next so the user can go on to that control.
        /// </summary>
        public UserControl ImportOptionsContent { get { return importOptionsContent; }
            set { if (Set(() => ImportOptionsContent, ref importOptionsContent, value))
                {
                    if (ImportOptionsContent == null)
                    {
                        ShowNextOnImportOptions = false;
                        ShowFinishOnImportOptions = true;
                    } else
                    {
                        ShowNextOnImportOptions = true;
                        ShowFinishOnImportOptions = false;
                    }
                }
            } }

        public IImportService SelectedImporter { get { return selectedImporter; }
            // On a real change, clears previously chosen files, copies the importer's capabilities
            // into the flags, installs its file filter and configuration stage, and returns to
            // single-file mode.
            set { if (Set(() => SelectedImporter, ref selectedImporter, value))
                {
                    SourceFiles = null;

                    if (SelectedImporter != null)
                    {
                        ImporterSelected = true;
                        AllowFolders = SelectedImporter.AllowFolders;
                        AllowTiling = SelectedImporter.AllowManualTiling;
                        AllowCustomOrigin = SelectedImporter.AllowCustomOrigin;

                        // AllowCustomOrigin was just set to the importer's capability;
                        // CheckCustomOrigin may then turn it off if the layout has no stored
                        // origin.
                        if (SelectedImporter.AllowCustomOrigin)
                        {
                            CheckCustomOrigin();
                        }

                        openFileDialog.Filter = SelectedImporter.FileFilter;

                        // The view model passes itself, so the importer's configuration stage can
                        // read the wizard's choices.
                        ImportOptionsContent = SelectedImporter.GetConfigurationStage(this);
                        SpecificFileImport = true;
                        SourceFolderVisible = false;
                        SourceFileVisible = true;

                        if (AllowTiling)
                        {
                            AutomaticallyTileScansVisible = true;
                        }
                        else
                        {
                            // When the importer cannot tile, automatic tiling is also forced off,
                            // and that setter hides the tiling options.
                            AutomaticallyTileScansVisible = false;
                            AutomaticallyTileScans = false;
                        }
                    } else
                    {
                        // Clearing the importer only lowers ImporterSelected; the other capability
                        // flags keep the previous importer's values.
                        ImporterSelected = false;
                    }
                }
            }
        }

        public List<IImportService> AvailableImporters { get; private set; }

        public IEnumerable<string> AvailableTileDirections { get; private set; }

        public Layout SelectedLayout { get { return selectedLayout; }
            // Choosing an existing layout while not creating a new one shows the layout options
            // and makes it the import target. Clearing the selection, or selecting while a new
            // layout is being created, only hides the options.
            set { if (Set(() => SelectedLayout, ref selectedLayout, value))
                {
                    if (SelectedLayout != null && CreateNewLayout == false)
                    {
                        LayoutOptionsVisible = true;
                        // Resets the custom origin flag to the importer's capability, or to true
                        // when no importer is chosen yet, before CheckCustomOrigin applies the
                        // layout's settings.
                        AllowCustomOrigin = SelectedImporter == null || SelectedImporter.AllowCustomOrigin;
                        // From here on, StartImport imports into this layout. A null selection
                        // leaves the previous target in place.
                        defaultLayout = SelectedLayout;
                        CheckCustomOrigin();
                    } else
                    {
                        LayoutOptionsVisible = false;
                    }

                    // Runs after every selection change, including a change to null.
                    ResetOptions();
                }
            }
        }

        /// <summary>
        /// Calls Reset on the importer's options only when the options control's DataContext
        /// implements ICustomImportOptions; otherwise it does nothing.
        /// </summary>
        private void ResetOptions()
        {
            if (importOptionsContent != null && importOptionsContent.DataContext != null && importOptionsContent.DataContext is ICustomImportOptions)
            {
                (importOptionsContent.DataContext as ICustomImportOptions).Reset();
            }
        }

        /// <summary>
        /// Set from the importer's capability and lowered by CheckCustomOrigin when the target
        /// layout has no stored origin.
        /// </summary>
        public bool AllowCustomOrigin { get { return allowCustomOrigin; } set { Set(() => AllowCustomOrigin, ref allowCustomOrigin, value); } }

        public bool ShowFinishOnImportOptions { get { return showFinishOnImportOptions; } set { Set(() => ShowFinishOnImportOptions, ref showFinishOnImportOptions, value); } }

        public bool ShowNextOnImportOptions { get { return showNextOnImportOptions; } set { Set(() => ShowNextOnImportOptions, ref showNextOnImportOptions, value); } }

        public string NewLayoutName
        {
            get { return newLayoutName; }
            // Layout options appear only while creating a new layout with a name that is not
            // blank. For example, "  " keeps them hidden.
            set
            {
                if (Set(() => NewLayoutName, ref newLayoutName, value))
                {
                    if (CreateNewLayout && !string.IsNullOrWhiteSpace(NewLayoutName))
                    {
                        LayoutOptionsVisible = true;
                    }
                    else
                    {
                        LayoutOptionsVisible = false;
                    }
                }
            }
        }

        public bool AutomaticallyTileScans
        {
            get { return automaticallyTileScans; }
            // Tiling options are shown exactly while automatic tiling is on.
            set
            {
                if (Set(() => AutomaticallyTileScans, ref automaticallyTileScans, value))
                {
                    if (AutomaticallyTileScans)
                    {
                        TilingOptionsVisible = true;
                    }
                    else
                    {
                        TilingOptionsVisible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Changing whether subfolders are included asks the importer's options to reset.
        /// </summary>
        public bool IncludeSubfolders { get { return includeSubfolders; } set { if (Set(() => IncludeSubfolders, ref includeSubfolders, value)) { ResetOptions(); } } }

        public bool AutomaticallyTileScansVisible { get { return automaticallyTileScansVisible; } set { Set(() => AutomaticallyTileScansVisible, ref automaticallyTileScansVisible, value); } }

        public bool TilingOptionsVisible { get { return tilingOptionsVisible; } set { Set(() => TilingOptionsVisible, ref tilingOptionsVisible, value); } }

        public List<Layout> AvailableLayouts { get; private set; }

        public bool CreateNewLayout
        {
            get { return createNewLayout; }
            // Switching to a new layout clears the selected layout; switching back clears the
            // typed name. Either way the layout options are hidden until a layout is picked or a
            // name is typed again.
            set
            {
                if (Set(() => CreateNewLayout, ref createNewLayout, value))
                {
                    if (CreateNewLayout)
                    {
                        LayoutNameVisible = true;
                        SelectLayoutVisible = false;
                        // createNewLayout is already true here, so the SelectedLayout setter takes
                        // its hiding branch.
                        SelectedLayout = null; 
                    }
                    else
                    {
                        LayoutNameVisible = false;
                        SelectLayoutVisible = true;
                        NewLayoutName = "";
                    }
                    LayoutOptionsVisible = false;

                    ResetOptions();
                }
            }
        }

        public bool ImporterConfigurationComplete { get { return importerConfigurationComplete; } set { Set(() => ImporterConfigurationComplete, ref importerConfigurationComplete, value); } }

        public bool SelectLayoutVisible { get { return selectLayoutVisible; } set { Set(() => SelectLayoutVisible, ref selectLayoutVisible, value); } }

        public bool LayoutNameVisible { get { return layoutNameVisible; } set { Set(() => LayoutNameVisible, ref layoutNameVisible, value); } }

        public bool LayoutCustomOrigin { get { return layoutCustomOrigin; } set { Set(() => LayoutCustomOrigin, ref layoutCustomOrigin, value); } }

        public bool SortByFileName { get { return sortByFileName; } set { Set(() => SortByFileName, ref sortByFileName, value); } }
        public bool SortByCreateDate { get { return sortByCreateDate; } set { Set(() => SortByCreateDate, ref sortByCreateDate, value); } }
        public bool SortDescending { get { return sortDescending; } set { Set(() => SortDescending, ref sortDescending, value); } }

        public bool TileRepeat { get { return tileRepeat; } set { Set(() => TileRepeat, ref tileRepeat, value); } }
        public double TileRepeatCount { get { return tileRepeatCount; } set { Set(() => TileRepeatCount, ref tileRepeatCount, value); } }

        public double TileOverlapX { get { return tileOverlapX; } set { Set(() => TileOverlapX, ref tileOverlapX, value); } }
        public double TileOverlapY { get { return tileOverlapY; } set { Set(() => TileOverlapY, ref tileOverlapY, value); } }
        public bool OverlapUnitMM { get { return overlapUnitMM; } set { Set(() => OverlapUnitMM, ref overlapUnitMM, value); } }
        public bool OverlapUnitInch { get { return overlapUnitInch; } set { Set(() => OverlapUnitInch, ref overlapUnitInch, value); } }

        public bool LayoutOptionsVisible { get { return layoutOptionsVisible; } set { Set(() => LayoutOptionsVisible, ref layoutOptionsVisible, value); } }

        public bool ImporterSelected { get { return importerSelected; } set { Set(() => ImporterSelected, ref importerSelected, value); } }
         
        public bool SourceFilesSelected { get { return sourceFilesSelected; } set { Set(() => SourceFilesSelected, ref sourceFilesSelected, value); } }

        public bool SourceFolderVisible { get { return sourceFolderVisible; } set { Set(() => SourceFolderVisible, ref sourceFolderVisible, value); } }

        /// <summary>
        /// Besides resetting the importer's options, recomputes SourceFilesSelected for the current
        /// mode. The folder counts only in folder mode. For example, in file mode with no files
        /// chosen, setting a folder still leaves it false.
        /// </summary>
        public string SourceFolder { get { return sourceFolder; } set {
                if (Set(() => SourceFolder, ref sourceFolder, value))
                {
                    ResetOptions();
                    if (SpecificFileImport)
                    {
                        SourceFilesSelected = SourceFiles != null && SourceFiles.Length > 0;
                    } else
                    {
                        SourceFilesSelected = string.IsNullOrWhiteSpace(SourceFolder) == false;
                    }
                }
            } }

        public bool SourceFileVisible { get { return sourceFileVisible; } set { Set(() => SourceFileVisible, ref sourceFileVisible, value); } }

        public string SourceFile { get { return sourceFile; } set { Set(() => SourceFile, ref sourceFile, value); } }

        public string TileDirection { get { return tileDirection; } set { Set(() => TileDirection, ref tileDirection, value); } }

        public bool AllowFolders
        {
            get { return allowFolders; }
            // The folder field is visible only when the importer allows folders and folder mode is
            // active.
            set
            {
                if (Set(() => AllowFolders, ref allowFolders, value))
                {
                    SourceFolderVisible = AllowFolders && !SpecificFileImport;
                }
            }
        }

        public bool AllowTiling
        {
            get { return allowTiling; }
            set { Set(() => AllowTiling, ref allowTiling, value); }
        }

        public bool SpecificFileImport {
            get { return specificFileImport; }
            // Swaps the file and folder fields, then recomputes SourceFilesSelected. File mode
            // needs at least one file; folder mode needs a folder that is not blank.
            set
            {
                if (Set(() => SpecificFileImport, ref specificFileImport, value))
                {
                    // Unlike the AllowFolders setter, this visibility does not consider whether
                    // the importer allows folders.
                    SourceFolderVisible = !SpecificFileImport;
                    SourceFileVisible = SpecificFileImport;
                    if (SpecificFileImport)
                    {
                        SourceFilesSelected = SourceFiles != null && SourceFiles.Length > 0;
                    }
                    else
                    {
                        SourceFilesSelected = string.IsNullOrWhiteSpace(SourceFolder) == false;
                    }
                }
            }
        }

        public string[] SourceFiles {
            get { return sourceFiles; }
            // Same recomputation as SourceFolder. An empty array counts as no selection, just like
            // null.
            set
            {
                if (Set(() => SourceFiles, ref sourceFiles, value))
                {
                    ResetOptions();
                    if (SpecificFileImport)
                    {
                        SourceFilesSelected = SourceFiles != null && SourceFiles.Length > 0;
                    }
                    else
                    {
                        SourceFilesSelected = string.IsNullOrWhiteSpace(SourceFolder) == false;
                    }
                }
            }
        }

        public ICommand ImportFinishedCommand { get; private set; }

        /// <summary>
        /// The view layers are written before the completion event is published, so listeners see
        /// the final layers.
        /// </summary>
        public void DoImportFinished(object param)
        {
            CreateViewLayers();
            ServiceManager.GetService<Core.Events.IEventAggregator>().GetEvent<ImportCompletedEvent>().Publish(new ImportCompletedEventArgs(ImportResult));
        }

        public ICommand SelectFilesCommand { get; private set; }

        public void DoSelectFiles(object param)
        {
            // Reads SelectedImporter without a null check, so an importer must be selected before
            // this runs.
            openFileDialog.Multiselect = SelectedImporter.AllowMultiple;

            using (ConfigurationController cc = new ConfigurationController())
            {
                string rootFolder = cc.GetParameterValue<string>(UserContext.ActiveUser, "param_RootImportFolder");

                // The user's root import folder becomes the starting directory only when it is not
                // blank and exists on disk.
                if (!String.IsNullOrWhiteSpace(rootFolder) && Directory.Exists(rootFolder))
                {
                    openFileDialog.InitialDirectory = rootFolder;
                }
            }

            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SourceFiles = openFileDialog.FileNames;
            }
            else
            {
                // Cancelling clears any earlier selection instead of keeping it.
                SourceFiles = null;
            }
        }

        public ICommand SelectFolderCommand { get; private set; }

        public void DoSelectFolder(object param)
        {
            using (ConfigurationController cc = new ConfigurationController())
            {
                string rootFolder = cc.GetParameterValue<string>(UserContext.ActiveUser, "param_RootImportFolder");

                // Unlike file selection, the folder is not checked for existence before use.
                if (!String.IsNullOrWhiteSpace(rootFolder))
                {
                    openFolderDialog.SelectedPath = rootFolder;
                }
            }

            if (openFolderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SourceFolder = openFolderDialog.SelectedPath;
            }
            else
            {
                // Cancelling clears the folder, which also clears SourceFilesSelected in folder
                // mode.
                SourceFolder = null;
            }
        }

        private void LoadAvailableTileDirections()
        {
            AvailableTileDirections = new string[] { "Horizontal", "Vertical" };
        }

        private void LoadAvailableImporters()
        {
            // Importers are ordered by their ToString text, which sets their display order.
            List<IImportService> importers = ServiceManager.GetServices<IImportService>().OrderBy(i => i.ToString()).ToList();
            List<IImportService> allowed = new List<IImportService>();

            foreach (IImportService service in importers)
            {
                // Importers whose RequireModule is the empty string are always offered, whatever
                // the licence.
                if (service.RequireModule == "")
                {
                    allowed.Add(service);
                    continue;
                }

                // When the "SSP" or "Free" module is available, an importer is offered only if its
                // own required module is also licensed.
                if (LicensingClient.ModuleAvailable("SSP") || LicensingClient.ModuleAvailable("Free"))
                {
                    if (LicensingClient.ModuleAvailable(service.RequireModule))
                    {
                        allowed.Add(service);
                    }
                }
                else if (LicensingClient.ModuleAvailable("Standard"))
                {
                    // Otherwise, the "Standard" module admits every importer. With none of these
                    // modules, only importers without a required module remain.
                    allowed.Add(service);
                }
            }

            AvailableImporters = allowed;
        }

        /// <summary>
        /// Lists the inspection's layouts and, when a default layout was given, selects the list
        /// entry with the same Id. The selected item is then the list's own instance, and its
        /// setter replaces defaultLayout with that instance.
        /// </summary>
        private void LoadAvailableLayouts()
        {
            using (LayoutController lc = new LayoutController())
            {
                AvailableLayouts = lc.ListLayouts(inspection);
            }

            if (defaultLayout != null)
            {
                foreach (Layout layout in AvailableLayouts)
                {
                    if (layout.Id == defaultLayout.Id)
                    {
                        SelectedLayout = layout;
                    }
                }
            }
        }

        private void ConfigureDialogs()
        {
            openFileDialog = new System.Windows.Forms.OpenFileDialog();
            // Starts out allowing several files; DoSelectFiles overwrites this with the importer's
            // AllowMultiple each time.
            openFileDialog.Multiselect = true;

            openFolderDialog = new System.Windows.Forms.FolderBrowserDialog();
        }

        /// <summary>
        /// Pairs a queued message with its type until WriteProgress flushes it.
        /// </summary>
        private struct ProgressMessage
        {
            public string Message;
            public ProgressMessageType Type;
        }
    }
}
