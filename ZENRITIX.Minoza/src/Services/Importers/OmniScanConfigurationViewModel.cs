/*
 * Builds the settings for an import that turns gate and data-group pairs read from a scan file
 * into named layers, and keeps reusable layer presets as XML files in the presets folder. The
 * constructor registers a built-in default preset and loads any saved presets from disk. Reset
 * then stores the wizard's layout and rebuilds the preview. The preview reads the first source
 * file's gate and data-group pairs into GateGroups, filters the selected preset's layers against
 * those pairs, lists the layout's layer names and fills the file list. GateGroups must be filled
 * before a preset is loaded, because loading drops every layer whose pairs are absent. Adding,
 * removing and validating layers keep the wizard's ImporterConfigurationComplete flag up to date.
 */
using ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards;
using ZENRITIX.Core.Services;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using RDTiffDataAccess;
using RDTiffDataFile;
using RDTiffDefinition;
using Milabex.WPF.Core;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Xml.Serialization;

namespace ZENRITIX.Minoza.Services.Importers
{
    public class OmniScanConfigurationViewModel : ViewModelBase, ICustomImportOptions
    {
        #region Fields
        /// <summary>
        /// Wizard that supplies the source files or folder, the chosen layout and the subfolder
        /// option, and that receives the ImporterConfigurationComplete flag.
        /// </summary>
        private ImportDataWizardDialogViewModel importDataWizardDialogViewModel;

        /// <summary>
        /// Validity reported for each layer instance through ValidLayer. LoadSelectedPreset clears
        /// it and DoRemoveLayer drops single entries.
        /// </summary>
        private Dictionary<OmniScanImportLayer, bool> validLayers = new Dictionary<OmniScanImportLayer, bool>();
        /// <summary>
        /// Numbers layers added by hand as "New 1", "New 2" and so on. Nothing shown resets it, so
        /// numbering carries on across previews.
        /// </summary>
        private int NewLayerCounter = 1;

        private ObservableCollection<string> filesToImport = new ObservableCollection<string>();
        private ObservableCollection<OmniScanImportLayer> importLayers = new ObservableCollection<OmniScanImportLayer>();
        private ObservableCollection<string> layersInLayout = new ObservableCollection<string>();
        /// <summary>
        /// Gate and data-group pairs found in the first source file. A gate appears once for each
        /// of its data groups.
        /// </summary>
        private ObservableCollection<KeyValuePair<OmniScanGateType, OmniScanDataGroupType>> gateGroups = new ObservableCollection<KeyValuePair<OmniScanGateType, OmniScanDataGroupType>>();
        private ObservableCollection<OmniScanConfigurationPreset> availablePresets = new ObservableCollection<OmniScanConfigurationPreset>();

        /// <summary>
        /// Rebuilt as a new instance on every LoadAvailablePresets call. Deletion falls back to it.
        /// </summary>
        private OmniScanConfigurationPreset defaultPreset;
        private string presetName;
        private bool allowEditPreset;
        private OmniScanConfigurationPreset selectedPreset;

        private bool isError;
        private string errorText = string.Empty;

        /// <summary>
        /// Set through SetLayout. GenerateLayers does nothing while it is null.
        /// </summary>
        private Layout selectedLayout;
        
        #endregion
        #region Properties
        public ObservableCollection<string> FilesToImport
        {
            get => filesToImport;
            set => Set(() => FilesToImport, ref filesToImport, value);
        }
        public ObservableCollection<OmniScanImportLayer> ImportLayers
        {
            get => importLayers;
            set => Set(() => ImportLayers, ref importLayers, value);
        }
        /// <summary>
        /// Plain auto-property with no change notification. DoRemoveLayer reads it.
        /// </summary>
        public OmniScanImportLayer SelectedLayer { get; set; }
        public ObservableCollection<string> LayersInLayout
        {
            get => layersInLayout;
            set => Set(() => LayersInLayout, ref layersInLayout, value);
        }
        public ObservableCollection<KeyValuePair<OmniScanGateType, OmniScanDataGroupType>> GateGroups
        {
            get => gateGroups;
            set => Set(() => GateGroups, ref gateGroups, value);
        }
        public ObservableCollection<OmniScanConfigurationPreset> AvailablePresets
        {
            get => availablePresets;
            set => Set(() => AvailablePresets, ref availablePresets, value);
        }
        public string PresetName
        {
            get => presetName;
            set => Set(() => PresetName, ref presetName, value);
        }
        public bool AllowEditPreset
        {
            get => allowEditPreset;
            set => Set(() => AllowEditPreset, ref allowEditPreset, value);
        }
        public OmniScanConfigurationPreset SelectedPreset
        {
            get => selectedPreset;
            set
            {
                // The preset is loaded only when the value really changes and is not null. Setting
                // null leaves ImportLayers and AllowEditPreset as they were. Built-in presets come
                // back read-only and loaded ones come back editable.
                if (Set(() => SelectedPreset, ref selectedPreset, value))
                {
                    if (SelectedPreset != null)
                    {
                        LoadSelectedPreset();
                        if (SelectedPreset.IsBuiltinPreset)
                        {
                            AllowEditPreset = false;
                        }
                        else
                        {
                            AllowEditPreset = true;
                        }
                    }
                }
            }
        }

        public bool IsError { 
            get 
            {
                return isError;
            } 
            set 
            {
                // Clearing the error also empties ErrorText. IsNotError is derived, so its change
                // has to be raised by hand here.
                if(Set(() => IsError, ref isError, value))
                {
                    if (!value) ErrorText = string.Empty;
                    NotifyPropertyChanged(() => IsNotError);
                }
            } 
        }
        public bool IsNotError { get { return !isError; } }
        public string ErrorText { get => errorText; set => Set(() => ErrorText, ref errorText, value); }
        #endregion
        #region Constructors
        public OmniScanConfigurationViewModel(ImportDataWizardDialogViewModel importDataWizardDialogViewModel)
        {
            this.importDataWizardDialogViewModel = importDataWizardDialogViewModel;
            // The flag is set to complete before any layer exists. Later add, remove and
            // validation calls recompute it.
            this.importDataWizardDialogViewModel.ImporterConfigurationComplete = true;
            // GateGroups is still empty at this point, so the preset selection made inside this
            // call keeps no layers until CreatePreview reads a file.
            LoadAvailablePresets();
        }
        
        /// <summary>
        /// Builds the default preset, then adds every *.omnipreset file in PresetsPath. A file that
        /// fails XML deserialization (InvalidOperationException) is skipped without notice, while
        /// other I/O exceptions propagate. DoSavePreset clears AvailablePresets before calling
        /// this, otherwise the default would be listed twice.
        /// </summary>
        private void LoadAvailablePresets()
        {
            defaultPreset = new OmniScanConfigurationPreset() { Name = "Default", IsBuiltinPreset = true};
            // Four default layers: Apeak and Bpeak take the peak group of gates A and B. A-I
            // subtracts the synchro crossing from the gate A crossing, and B-A subtracts the gate
            // A crossing from the gate B crossing.
            defaultPreset.Layers.Add(new OmniScanImportLayer() { Name = "Apeak", Gate1 = OmniScanGateType.GateA, DataGroup1 = OmniScanDataGroupType.CscanPeak, Operation = OmniScanMathOp.None });
            defaultPreset.Layers.Add(new OmniScanImportLayer() { Name = "Bpeak", Gate1 = OmniScanGateType.GateB, DataGroup1 = OmniScanDataGroupType.CscanPeak, Operation = OmniScanMathOp.None });
            defaultPreset.Layers.Add(new OmniScanImportLayer() { Name = "A-I", Gate1 = OmniScanGateType.GateA, DataGroup1 = OmniScanDataGroupType.CscanCrossing, Operation = OmniScanMathOp.Minus, Gate2 = OmniScanGateType.Synchro, DataGroup2 = OmniScanDataGroupType.CscanCrossing });
            defaultPreset.Layers.Add(new OmniScanImportLayer() { Name = "B-A", Gate1 = OmniScanGateType.GateB, DataGroup1 = OmniScanDataGroupType.CscanCrossing, Operation = OmniScanMathOp.Minus, Gate2 = OmniScanGateType.GateA, DataGroup2 = OmniScanDataGroupType.CscanCrossing });
            AvailablePresets.Add(defaultPreset);
            SelectedPreset = defaultPreset;
            var presetsDir = new DirectoryInfo(ServiceManager.GetService<IFileManagerService>().PresetsPath);
            var serializer = new XmlSerializer(typeof(OmniScanConfigurationPreset));
            foreach (var file in presetsDir.EnumerateFiles("*.omnipreset"))
            {
                try
                {
                    using (var stream = File.OpenRead(file.FullName))
                    {
                        var preset = (OmniScanConfigurationPreset)serializer.Deserialize(stream);
                        // Remembering the source path lets a later save overwrite the same file
                        // and lets DoSavePreset find the preset again after reloading. The default
                        // preset never gets a Filename here.
                        preset.Filename = file.FullName;
                        AvailablePresets.Add(preset);
                    }
                }
                catch (InvalidOperationException)
                {
                }
            }
            SelectedPreset = defaultPreset;
        }
        #endregion
        #region Commands
        public ICommand AddPresetCommand { get; set; }
        /// <summary>
        /// Snapshots the current layers into a new preset and selects it, which reloads
        /// ImportLayers from that snapshot and sets PresetName to "New Preset". DoSavePreset then
        /// copies the name and layers again, so the file is saved under the name "New Preset" and a
        /// new GUID file path.
        /// </summary>
        public void DoAddPreset(object param)
        {
            var preset = new OmniScanConfigurationPreset();
            SetPresetFromModel(preset);
            preset.Name = "New Preset";
            AvailablePresets.Add(preset);
            SelectedPreset = preset;
            DoSavePreset(null);
        }

        public ICommand AddLayerCommand { get; set; }
        public void DoAddLayer(Object param)
        {
            // A layer needs at least one gate and data-group pair to start from.
            if (GateGroups.Count == 0)
            {
                return;
            }
            var layer = new OmniScanImportLayer(this);
            layer.Name = string.Format("New {0}", NewLayerCounter);
            NewLayerCounter++;
            layer.Gate1 = GateGroups.Select(p => p.Key).First();
            // The first pair with Gate1's key is the first pair itself. For example, with
            // GateGroups [(GateA, CscanPeak), (GateB, CscanPeak)] the new layer gets GateA and
            // CscanPeak.
            layer.DataGroup1 = GateGroups.Where(p => p.Key == layer.Gate1).Select(k => k.Value).First();
            layer.Operation = OmniScanMathOp.None;
            layer.Gate2 = OmniScanGateType.None;
            layer.DataGroup2 = OmniScanDataGroupType.None;
            ImportLayers.Add(layer);
            // Always true right after an Add. It does not take into account any layer's reported
            // validity.
            importDataWizardDialogViewModel.ImporterConfigurationComplete = ImportLayers.Count > 0;
        }

        public ICommand ImportPresetCommand { get; set; }
        /// <summary>
        /// Reads a chosen preset file and names it after the file, so "Weld.omnipreset" becomes
        /// "Weld". It then writes a copy under a new GUID name in the presets folder and selects
        /// it. Any failure is shown as a warning, and the preset is added only after its copy has
        /// been written.
        /// </summary>
        public void DoImportPreset(Object param)
        {
            var dialog = new OpenFileDialog()
            {
                Filter = "OmniScan Preset (*.omnipreset)|*.omnipreset",
                CheckFileExists = true,
                AddExtension = true,
                ValidateNames = true,
                Title = "Import Preset"
            };
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    using (var reader = File.OpenText(dialog.FileName))
                    {
                        var serializer = new XmlSerializer(typeof(OmniScanConfigurationPreset));
                        var preset = (OmniScanConfigurationPreset)serializer.Deserialize(reader);
                        preset.Name = System.IO.Path.GetFileNameWithoutExtension(dialog.FileName);
                        // GetPresetFilePath ignores its argument, so passing SelectedPreset here
                        // has no effect on the path.
                        preset.Filename = GetPresetFilePath(SelectedPreset);
                        using (var writer = File.CreateText(preset.Filename))
                        {
                            serializer.Serialize(writer, preset);
                        }
                        AvailablePresets.Add(preset);
                        SelectedPreset = preset;
                    }
                }
                catch (Exception ex)
                {
                    ServiceManager.GetService<IWindowManagerService>().ShowWarning(string.Format("Unable to import preset : '{0}", ex.Message));
                }
            }
        }

        public ICommand ExportPresetCommand { get; set; }
        public void DoExportPreset(Object param)
        {
            // The suggested file name is built from the selected preset's Name, so a preset must
            // be selected.
            var dialog = new SaveFileDialog()
            {
                Filter = "OmniScan Preset (*.omnipreset)|*.omnipreset",
                FileName = selectedPreset.Name + ".omnipreset",
                CheckPathExists = true,
                OverwritePrompt = true,
                AddExtension = true,
                Title = "Export Preset"
            };
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    using (var writer = File.CreateText(dialog.FileName))
                    {
                        var serializer = new XmlSerializer(typeof(OmniScanConfigurationPreset));
                        // Writes the preset object as stored. Layer edits not yet saved through
                        // SetPresetFromModel are not included.
                        serializer.Serialize(writer, SelectedPreset);
                    }
                }
                catch (Exception ex)
                {
                    ServiceManager.GetService<IWindowManagerService>().ShowWarning(string.Format("Unable to export preset : '{0}", ex.Message));
                }
            }
        }

        public ICommand SavePresetCommand { get; set; }
        /// <summary>
        /// Copies the view's name and layers into the selected preset and writes it to its own
        /// file, or to a new GUID path when it has none. After a successful write, all presets are
        /// reloaded from disk and the new instance with the same Filename is selected.
        /// </summary>
        public void DoSavePreset(Object param)
        {
            if (SelectedPreset == null)
            { 
                SelectedPreset = new OmniScanConfigurationPreset();
            }        
            SetPresetFromModel(SelectedPreset);
            string presetFileName = null;
            if (SelectedPreset.Filename == null)
            {
                // The path is assigned before the write, so a preset keeps this Filename even if
                // the write below fails.
                SelectedPreset.Filename = GetPresetFilePath(SelectedPreset);
            }
            try
            {  
                using (var writer = File.CreateText(SelectedPreset.Filename))
                {
                    var serializer = new XmlSerializer(typeof(OmniScanConfigurationPreset));
                    serializer.Serialize(writer, SelectedPreset);
                }
                presetFileName = SelectedPreset.Filename;
            }
            catch (Exception ex)
            {
                ServiceManager.GetService<IWindowManagerService>().ShowWarning(string.Format("Unable to save preset : '{0}", ex.Message));
            }
            // Stays null when the write failed, and in that case the list is not reloaded.
            if (presetFileName != null)
            {
                AvailablePresets.Clear();
                LoadAvailablePresets();
                // Reloading creates new preset instances, so the match is made by file path. If
                // the written file cannot be read back, the result is null and the setter loads
                // nothing.
                var preset = AvailablePresets.FirstOrDefault(p => p.Filename == presetFileName);
                SelectedPreset = preset;
            }
        }

        public ICommand DeletePresetCommand { get; set; }
        /// <summary>
        /// Asks for confirmation first, and only acts on a selected, non-built-in preset. Returning
        /// to the default preset reloads the default layers into ImportLayers.
        /// </summary>
        public void DoDeletePreset(Object param)
        {
            if(ServiceManager.GetService<IWindowManagerService>().Confirm("Are you sure you want to delete the current preset"))
            {
                if(SelectedPreset != null && !SelectedPreset.IsBuiltinPreset)
                {
                    if(SelectedPreset.Filename != null)
                    {
                        File.Delete(SelectedPreset.Filename);
                    }
                    AvailablePresets.Remove(SelectedPreset);
                    SelectedPreset = defaultPreset;
                }
            }            
        }

        /// <summary>
        /// Replaces Layers with a new list that holds the same layer objects as ImportLayers, not
        /// copies of them.
        /// </summary>
        private void SetPresetFromModel(OmniScanConfigurationPreset preset)
        {
            preset.Name = PresetName;
            preset.Layers = new List<OmniScanImportLayer>();
            preset.Layers.AddRange(ImportLayers);            
        }

        public ICommand RemoveLayerCommand { get; set; }
        /// <summary>
        /// Removing the validity entry keeps a deleted layer from blocking completion. Completion
        /// then depends only on whether any layers remain.
        /// </summary>
        public void DoRemoveLayer(Object param)
        {
            if (SelectedLayer == null)
            {
                return;
            }
            if (validLayers.ContainsKey(SelectedLayer))
            {
                validLayers.Remove(SelectedLayer);
            }
            ImportLayers.Remove(SelectedLayer);
            importDataWizardDialogViewModel.ImporterConfigurationComplete = ImportLayers.Count > 0;
        }
        #endregion
        #region Methods
        /// <summary>
        /// Returns either the wizard's explicit file list or a folder scan, depending on
        /// SpecificFileImport. A null list or folder gives an empty result.
        /// </summary>
        private List<string> GetSourceFiles()
        {
            var list = new List<string>();
            if (importDataWizardDialogViewModel.SpecificFileImport)
            {
                if (importDataWizardDialogViewModel.SourceFiles != null)
                {
                    list.AddRange(importDataWizardDialogViewModel.SourceFiles);
                }
            }
            else
            {
                if (importDataWizardDialogViewModel.SourceFolder != null)
                {
                    list.AddRange(GetFilesFromFolder(importDataWizardDialogViewModel.SourceFolder, importDataWizardDialogViewModel.IncludeSubfolders));
                }
            }
            return list;
        }

        /// <summary>
        /// Only *.opd files are collected. A folder that does not exist gives an empty list.
        /// </summary>
        private List<string> GetFilesFromFolder(string folderPath, bool includeSubfolders)
        {
            if (System.IO.Directory.Exists(folderPath))
            {
                var folder = new DirectoryInfo(folderPath);
                return folder.EnumerateFiles("*.opd", includeSubfolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly).Select(f => f.FullName).ToList();
            }
            return new List<string>();
        }

        /// <summary>
        /// Order matters: the first file's pairs must be read before LoadSelectedPreset filters
        /// preset layers against them. When there are no source files, GateGroups is not cleared
        /// and keeps the pairs from an earlier preview.
        /// </summary>
        private void CreatePreview()
        {
            ImportLayers.Clear();
            FilesToImport.Clear();
            var files = GetSourceFiles();
            MouseUtils.SetBusyState();
            if (files.Count > 0)
            {
                GetLayerOptionsFromFile(files[0]);
            }
            LoadSelectedPreset();
            GenerateLayers();            
            files.ForEach(FilesToImport.Add);
            NotifyPropertyChanged(() => FilesToImport);
            
        }

        /// <summary>
        /// Records one layer's state, then reports completion only when at least one entry exists
        /// and every entry is true. For example, two layers where one is false give false, and an
        /// empty dictionary also gives false.
        /// </summary>
        public void ValidLayer(OmniScanImportLayer layer, bool validState)
        {
            if (!validLayers.ContainsKey(layer))
            {
                validLayers.Add(layer, validState);
            }
            else
            {
                validLayers[layer] = validState;
            }
            bool newState = true;
            foreach (var keyvalpair in validLayers)
            {
                newState = newState && keyvalpair.Value;
            }
            importDataWizardDialogViewModel.ImporterConfigurationComplete = newState && validLayers.Count > 0; ;

        }

        /// <summary>
        /// Fills LayersInLayout with the GateName of each scan layer in the selected layout. With
        /// no layout, the existing list is left unchanged.
        /// </summary>
        private void GenerateLayers()
        {
            if(selectedLayout == null)
            {
                return;
            }
            LayersInLayout.Clear();
            using (var layoutController = new LayoutController())
            {             
                var scanLayers = layoutController.ListScanLayers(selectedLayout).Select(p=>p.GateName).ToList();
                scanLayers.ForEach(LayersInLayout.Add);
            }
        }

        /// <summary>
        /// Reads the gate and data-group pairs of one file through the RDTiff API, whose
        /// collections are indexed from 1 as the loops show. Exactly one channel and one beam are
        /// accepted, and depth gates are skipped. Any exception closes the file if it was opened,
        /// marks the configuration incomplete, and sets and shows a translated error. Pairs added
        /// before the failure stay in GateGroups.
        /// </summary>
        private void GetLayerOptionsFromFile(string filePath)
        {
            IRDTiffDataFile tiffDataFile = new RDTiffDataClass().RDTiffDataFile;
            GateGroups.Clear();
            bool fileOpened = false;
            try
            {
                tiffDataFile.OpenFile(filePath);
                fileOpened = true;

                if (tiffDataFile.Channels.Count != 1)
                {
                    throw new Exception("Only 1 data channel supported");
                }

                for (int i = 1; i <= tiffDataFile.Channels.Count; i++)
                {
                    Channel channel = tiffDataFile.Channels[i];
                    if (channel.Beams.Count != 1)
                    {
                        throw new Exception("Only 1 data beam supported");
                    }

                    Beam beam = channel.Beams[1];
                    for (int j = 1; j <= beam.Gates.Count; j++)
                    {
                        Gate gate = beam.Gates[j];
                        if (gate.Type != EGateType.eGateDepth)
                        {
                            // The conversion keeps the numeric value of EGateType.
                            // OmniScanGateType members therefore match only where their numbers
                            // match, and the same holds for the data-group cast below.
                            OmniScanGateType gateType = (OmniScanGateType)Enum.ToObject(typeof(OmniScanGateType), gate.Type);
                            for (int k = 1; k <= gate.DataGroups.Count; k++)
                            {
                                OmniScanDataGroupType dataGroupType = (OmniScanDataGroupType)gate.DataGroups[k].Type;
                                GateGroups.Add(new KeyValuePair<OmniScanGateType, OmniScanDataGroupType>(gateType, dataGroupType));
                            }
                        }
                    }
                }
            }
            catch( Exception )
            {
                if (fileOpened)
                {
                    tiffDataFile.CloseFile();
                }
                importDataWizardDialogViewModel.ImporterConfigurationComplete = false;
                IsError = true;
                ErrorText = TranslationManager.Instance.Translate("Error_Reading_File");
                ServiceManager.GetService<IWindowManagerService>().ShowWarning(ErrorText);
                return;
            }
            tiffDataFile.CloseFile();
            IsError = false;
        }

        /// <summary>
        /// Produces a new GUID file name in PresetsPath on every call. Each save of a preset
        /// without a Filename therefore creates a separate file.
        /// </summary>
        private string GetPresetFilePath(OmniScanConfigurationPreset preset)
        {
            return System.IO.Path.Combine(ServiceManager.GetService<IFileManagerService>().PresetsPath, string.Format("{0}.omnipreset", Guid.NewGuid().ToString()));
        }

        /// <summary>
        /// Rebuilds ImportLayers from the selected preset as new layer objects. A layer is kept
        /// only when its first pair exists in GateGroups and its second pair either exists or is
        /// not needed (HasGate2 false). For example, if GateGroups holds only (GateA, CscanPeak)
        /// and (GateB, CscanPeak), the default preset keeps Apeak and Bpeak and drops A-I and B-A.
        /// Completion is not recomputed here.
        /// </summary>
        private void LoadSelectedPreset() 
        {
            if(SelectedPreset == null || SelectedPreset.Layers == null)
            {
                return;
            }
            ImportLayers.Clear();
            validLayers.Clear();
            PresetName = SelectedPreset.Name;
            foreach(var presetLayer in SelectedPreset.Layers)
            {                
                var gate1count = GateGroups.Where(p => p.Key == presetLayer.Gate1 && p.Value == presetLayer.DataGroup1).Count();
                var gate2count = GateGroups.Where(p => p.Key == presetLayer.Gate2 && p.Value == presetLayer.DataGroup2).Count();
                if(gate1count > 0)
                {
                    if(gate2count > 0 || !presetLayer.HasGate2)
                    {                        
                        var layer = new OmniScanImportLayer(this);
                        layer.Name = presetLayer.Name;
                        layer.Gate1 = presetLayer.Gate1;
                        layer.DataGroup1 = presetLayer.DataGroup1;
                        layer.Operation = presetLayer.Operation;
                        // The second gate is copied only when its pair was found. Otherwise the
                        // new layer keeps its own default for Gate2.
                        if (gate2count > 0)
                        {
                            layer.Gate2 = presetLayer.Gate2;
                            layer.DataGroup2 = presetLayer.DataGroup2;
                        }
                        ImportLayers.Add(layer);
                    }
                }
            }
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Only stores the layout. It takes effect at the next GenerateLayers call.
        /// </summary>
        public void SetLayout(Layout layout)
        {
            selectedLayout = layout;
        }

        /// <summary>
        /// Picks up the wizard's current layout and source selection and rebuilds the whole
        /// preview, clearing any layers edited so far.
        /// </summary>
        public void Reset()
        {
            SetLayout(importDataWizardDialogViewModel.SelectedLayout);
            CreatePreview();
        }
        #endregion
    }
}
