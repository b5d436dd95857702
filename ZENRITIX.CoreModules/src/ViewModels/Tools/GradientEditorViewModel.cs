/*
 * Backs a dockable editor for a colour gradient made of ordered regions, each with start and end
 * ratios between 0 and 1 and a start and end colour, laid across a lower and upper bound that
 * GradientData stores in millimetres. Bound and region text fields convert between millimetres and
 * the active measurement unit, clamp against neighbours and the allowed range, write ratios back
 * into the regions, then rebuild texture data and bump DrawCounter through ForceDraw. Changes
 * other parts must see are published as GradientDataChangedEvent through the event aggregator.
 * Presets are ColorSettings files in the gradients folder; selecting one replaces the current
 * regions, and the save, save-as and delete commands keep the Presets list, the disk and the
 * selection in step.
 */
using ZENRITIX.Core.Controls;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.ViewModels.Dialogs;
using Milabex.Core;
using Milabex.WPF.Core;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ZENRITIX.CoreModules.ViewModels.Tools
{
    /// <summary>
    /// Tool window view model in which all region editing goes through SelectedRegion, whose index
    /// in GradientData.Regions decides which neighbours are clamped against and kept touching.
    /// </summary>
    public class GradientEditorViewModel : ToolItemViewModel
    {
        #region Fields

        private IWindowManagerService windowManager;
        private IFileManagerService fileManager;
        /// <summary>
        /// Region being edited; null turns the region tools off.
        /// </summary>
        private GradientRegion selectedRegion;
        /// <summary>
        /// Incremented by ForceDraw on each redraw request; only the change matters, not the
        /// number.
        /// </summary>
        private int drawCounter;
        private bool regionToolsEnabled;
        /// <summary>
        /// Start and end of the selected region as absolute millimetre positions, not ratios; the
        /// getters convert them to the active unit and SetRegionValues recomputes them from the
        /// ratios.
        /// </summary>
        private double regionStartValue;
        private double regionEndValue;
        private bool isEnabled;
        private ColorSettings selectedPreset;
        private MeasurementUnit activeMeasurementUnit;
        private double cursorValue;
        private GradientData gradientData;
        /// <summary>
        /// When true, colour edits on the selected region are copied onto the touching edges of its
        /// neighbours through CheckChainedRegions.
        /// </summary>
        private bool chainRegions;
        /// <summary>
        /// Bindable copies of the selected region's colours; reset to white when nothing is
        /// selected.
        /// </summary>
        private Color selectedRegionStartColor = Colors.White;
        private Color selectedRegionEndColor = Colors.White;

        #endregion

        #region Properties

        private StatusBarViewModel StatusBar { get; set; }

        public ObservableCollection<ColorSettings> Presets { get; private set; }

        /// <summary>
        /// Selecting a region enables the tools, copies its colours into the bindable colour
        /// properties and recomputes its positions; clearing turns the tools off and resets the
        /// colours. Assigning the current value again does nothing because Set reports no change.
        /// </summary>
        public GradientRegion SelectedRegion
        {
            get { return selectedRegion; }
            set
            {
                if (Set(() => SelectedRegion, ref selectedRegion, value))
                {
                    if (SelectedRegion != null)
                    {
                        RegionToolsEnabled = true;
                        // selectedRegion already holds the new region here, so when a colour
                        // differs from the previous copy these setters write the region's own
                        // colour back to it and, with chaining on, push it onto the neighbours.
                        SelectedRegionStartColor = SelectedRegion.StartColor;
                        SelectedRegionEndColor = SelectedRegion.EndColor;
                        SetRegionValues();
                        return;
                    }

                    RegionToolsEnabled = false;
                    SelectedRegionStartColor = Colors.White;
                    SelectedRegionEndColor = Colors.White;
                }
            }
        }

        public int DrawCounter
        {
            get { return drawCounter; }
            set { Set(() => DrawCounter, ref drawCounter, value); }
        }

        public bool RegionToolsEnabled
        {
            get { return regionToolsEnabled; }
            set { Set(() => RegionToolsEnabled, ref regionToolsEnabled, value); }
        }

        /// <summary>
        /// Shown in the active unit while GradientData keeps millimetres; a write converts back, is
        /// clamped in SetLowerBound and publishes a change event.
        /// </summary>
        public double LowerBound
        {
            get
            {
                if (ActiveMeasurementUnit == null || GradientData == null)
                    return 0;
                return ActiveMeasurementUnit.ToSmallUnitFromMM(GradientData.LowerBound, 0);
            }
            set
            {
                if (GradientData != null && ActiveMeasurementUnit != null)
                    SetLowerBound(ActiveMeasurementUnit.ToMMFromSmallUnit(value), true);
            }
        }

        public double UpperBound
        {
            get
            {
                if (ActiveMeasurementUnit == null || GradientData == null)
                    return ActiveMeasurementUnit.ToSmallUnitFromMM(1, 0);
                return ActiveMeasurementUnit.ToSmallUnitFromMM(GradientData.UpperBound, 0);
            }
            set
            {
                if (GradientData != null && ActiveMeasurementUnit != null)
                    SetUpperBound(ActiveMeasurementUnit.ToMMFromSmallUnit(value), true);
            }
        }

        /// <summary>
        /// Slider binding works on the raw stored millimetre value with no unit conversion. Each
        /// slider write publishes GradientDataChangedEvent with the second argument true, while the
        /// completion commands publish with false.
        /// </summary>
        public double LowerBoundSlider
        {
            get
            {
                if (ActiveMeasurementUnit == null)
                    return 0;
                return GradientData.LowerBound;
            }
            set
            {
                if (ActiveMeasurementUnit != null)
                {
                    SetLowerBound(value, false);
                    ServiceManager.GetService<IEventAggregator>().GetEvent<GradientDataChangedEvent>().Publish(new GradientDataEventArgs(GradientData, true));
                }
            }
        }

        public double UpperBoundSlider
        {
            get
            {
                if (ActiveMeasurementUnit == null)
                    return 0;
                return GradientData.UpperBound;
            }
            set
            {
                if (ActiveMeasurementUnit != null)
                {
                    SetUpperBound(value, false);
                    ServiceManager.GetService<IEventAggregator>().GetEvent<GradientDataChangedEvent>().Publish(new GradientDataEventArgs(GradientData, true));
                }
            }
        }

        /// <summary>
        /// Zero-width rectangle at X 0 whose Y span runs from the stored lower bound to the upper
        /// bound, each divided by 1000; refreshed through RaiseBoundsUpdated.
        /// </summary>
        public Rect RulerBounds
        {
            get
            {
                return new Rect(new Point(0, GradientData.LowerBound / 1000), new Point(0, GradientData.UpperBound / 1000));
            }
        }

        public double RangeMinimum
        {
            get { return GradientData.RangeMinimum; }
        }

        public double RangeMaximum
        {
            get { return GradientData.RangeMaximum; }
        }

        public double RegionStartValue
        {
            get
            {
                if (ActiveMeasurementUnit == null)
                    return 0;
                return ActiveMeasurementUnit.ToSmallUnitFromMM(regionStartValue, 0);
            }
            // Converts the entry to millimetres, clamps it between neighbours, then writes one
            // ratio into this region's start and the previous region's end so the two stay
            // touching. Example with bounds 0 and 100 and regions 0–0.5 and 0.5–1: selecting the
            // second and entering 30 gives ratio 0.3 on both edges.
            set
            {
                if (ActiveMeasurementUnit != null)
                    value = ActiveMeasurementUnit.ToMMFromSmallUnit(value);

                if (regionStartValue != value)
                {
                    GradientRegion previousRegion = null;
                    double minimum = GradientData.LowerBound;
                    double maximum = GradientData.UpperBound;
                    double range = GradientData.UpperBound - GradientData.LowerBound;
                    int index = GradientData.Regions.IndexOf(selectedRegion);

                    // The lower limit is the previous region's start, not its end, so the shared
                    // edge may move back across the whole previous region.
                    if (index > 0)
                    {
                        previousRegion = GradientData.Regions[index - 1];
                        minimum = previousRegion.StartRatio * range + GradientData.LowerBound;
                    }
                    if (index < GradientData.Regions.Count - 1)
                        maximum = GradientData.Regions[index + 1].StartRatio * range + GradientData.LowerBound;

                    // With no previous region the first region's start is pinned to the lower
                    // bound whatever is entered.
                    if (value < minimum || previousRegion == null)
                        value = minimum;
                    if (value > maximum)
                        value = maximum;

                    regionStartValue = value;
                    // Position relative to the bounds: 30 between 0 and 100 gives 0.3.
                    double ratio = (regionStartValue - GradientData.LowerBound) / (GradientData.UpperBound - GradientData.LowerBound);

                    if (selectedRegion != null)
                        selectedRegion.StartRatio = ratio;
                    if (previousRegion != null)
                        previousRegion.EndRatio = ratio;

                    UpdateGradientData();
                    RaisePropertyChanged("RegionStartValue");
                    ForceDraw();
                }
            }
        }

        public double RegionEndValue
        {
            get
            {
                if (ActiveMeasurementUnit == null)
                    return 0;
                return ActiveMeasurementUnit.ToSmallUnitFromMM(regionEndValue, 0);
            }
            // Counterpart of RegionStartValue for the end edge: the limits are the previous
            // region's end and the next region's end, the last region's end is pinned to the upper
            // bound, and the new ratio becomes both this region's end and the next region's start.
            set
            {
                if (ActiveMeasurementUnit != null)
                    value = ActiveMeasurementUnit.ToMMFromSmallUnit(value);

                if (regionEndValue != value)
                {

                    GradientRegion nextRegion = null;
                    double minimum = GradientData.LowerBound;
                    double maximum = GradientData.UpperBound;
                    double range = GradientData.UpperBound - GradientData.LowerBound;
                    int index = GradientData.Regions.IndexOf(selectedRegion);

                    if (index > 0)
                        minimum = GradientData.Regions[index - 1].EndRatio * range + GradientData.LowerBound;
                    if (index < GradientData.Regions.Count - 1)
                    {
                        nextRegion = GradientData.Regions[index + 1];
                        maximum = nextRegion.EndRatio * range + GradientData.LowerBound;
                    }

                    if (value < minimum)
                        value = minimum;
                    if (value > maximum || nextRegion == null)
                        value = maximum;

                    regionEndValue = value;
                    double ratio = (regionEndValue - GradientData.LowerBound) / (GradientData.UpperBound - GradientData.LowerBound);

                    if (selectedRegion != null)
                        selectedRegion.EndRatio = ratio;
                    if (nextRegion != null)
                        nextRegion.StartRatio = ratio;

                    UpdateGradientData();
                    RaisePropertyChanged("RegionEndValue");
                    ForceDraw();
                }
            }
        }

        /// <summary>
        /// Write-only trigger: the assigned value is ignored and the stored start is recomputed
        /// from SelectedRegion.StartRatio and the current bounds, so a region must be selected.
        /// </summary>
        public double SelectedRegionStart
        {
            set
            {
                regionStartValue = GradientData.LowerBound + SelectedRegion.StartRatio * (GradientData.UpperBound - GradientData.LowerBound);
                NotifyPropertyChanged(() => RegionStartValue);
            }
        }

        /// <summary>
        /// Same trigger for the end edge, recomputed from SelectedRegion.EndRatio.
        /// </summary>
        public double SelectedRegionEnd
        {
            set
            {
                regionEndValue = GradientData.LowerBound + SelectedRegion.EndRatio * (GradientData.UpperBound - GradientData.LowerBound);
                NotifyPropertyChanged(() => RegionEndValue);
            }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set { Set(() => IsEnabled, ref isEnabled, value); }
        }

        /// <summary>
        /// Acts only when the preset really changes and GradientData exists: the regions are
        /// replaced with those of the preset's Clone, texture data is rebuilt, the change is
        /// published and the region selection is cleared because it referred to the previous list.
        /// </summary>
        public ColorSettings SelectedPreset
        {
            get { return selectedPreset; }
            set
            {
                if (Set(() => SelectedPreset, ref selectedPreset, value) && GradientData != null && SelectedPreset != null)
                {
                    GradientData.Regions = new ObservableCollection<GradientRegion>(SelectedPreset.Clone().ColorRegions);
                    GradientData.CreateTextureData();
                    ServiceManager.GetService<IEventAggregator>().GetEvent<GradientDataChangedEvent>().Publish(new GradientDataEventArgs(GradientData, false));
                    SelectedRegion = null;
                    ForceDraw();
                }
            }
        }

        /// <summary>
        /// A new unit only re-notifies the displayed values; the stored millimetre values stay as
        /// they are.
        /// </summary>
        public MeasurementUnit ActiveMeasurementUnit
        {
            get { return activeMeasurementUnit; }
            set
            {
                if (Set(() => ActiveMeasurementUnit, ref activeMeasurementUnit, value))
                {
                    RaiseBoundsUpdated();
                    SetRegionValues();
                }
            }
        }

        public double CursorValue
        {
            get { return cursorValue; }
            set { Set(() => CursorValue, ref cursorValue, value); }
        }

        /// <summary>
        /// Null is rejected with an exception; a new instance refreshes every bound display and
        /// drops the region selection.
        /// </summary>
        public GradientData GradientData
        {
            get { return gradientData; }
            set
            {
                if (value == null)
                    throw new Exception("GRADIENT DATA IS NOT ALLOWED TO BE NULL");

                if (Set(() => GradientData, ref gradientData, value))
                {
                    RaiseBoundsUpdated();
                    SelectDefaultRegion();
                }
            }
        }

        public bool ChainRegions
        {
            get { return chainRegions; }
            set { Set(() => ChainRegions, ref chainRegions, value); }
        }

        /// <summary>
        /// Writes the new colour into the selected region and, with chaining on, into its
        /// neighbour; the redraw runs even with no region selected.
        /// </summary>
        public Color SelectedRegionStartColor
        {
            get { return selectedRegionStartColor; }
            set
            {
                if (Set(() => SelectedRegionStartColor, ref selectedRegionStartColor, value))
                {
                    if (SelectedRegion != null)
                    {
                        SelectedRegion.StartColor = SelectedRegionStartColor;
                        CheckChainedRegions();
                    }
                    ForceDraw();
                }
            }
        }

        public Color SelectedRegionEndColor
        {
            get { return selectedRegionEndColor; }
            set
            {
                if (Set(() => SelectedRegionEndColor, ref selectedRegionEndColor, value))
                {
                    if (SelectedRegion != null)
                    {
                        SelectedRegion.EndColor = SelectedRegionEndColor;
                        CheckChainedRegions();
                    }
                    ForceDraw();
                }
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The unit is set before GradientData so the bound getters have a unit when GradientData
        /// notifies, and GradientData is assigned before LoadPresets because the preset setter
        /// skips applying regions while GradientData is null.
        /// </summary>
        public GradientEditorViewModel()
        {
            ConfigureWindow();
            CreateStatusBar();
            SubscribeEvents();

            //Get reference to services
            windowManager = ServiceManager.GetService<IWindowManagerService>();
            fileManager = ServiceManager.GetService<IFileManagerService>();

            //Always start out with millimeters
            ActiveMeasurementUnit = MeasurementUnit.Metric;

            GradientData = GradientData.FromDefault();

            //Have the slider default to 100 so it is visible
            UpperBound = 100;
            // The upper bound is set first, clamped to RangeMaximum, so this lower bound is
            // checked against that new upper value rather than whatever FromDefault produced.
            LowerBound = 0;
            IsEnabled = true;

            //Load presets
            Presets = new ObservableCollection<ColorSettings>();
            // LoadPresets selects a preset, which replaces the regions FromDefault created.
            LoadPresets();

        }

        #endregion

        #region Commands

        public ICommand LowerBoundChangeCompleteCommand { get; private set; }

        /// <summary>
        /// Each bound completion or entry command publishes with second argument false and
        /// recomputes the selected region's positions, which move in absolute terms when the bounds
        /// change even though the ratios stay put.
        /// </summary>
        private void DoLowerBoundChangeComplete(object param)
        {
            ServiceManager.GetService<IEventAggregator>().GetEvent<GradientDataChangedEvent>().Publish(new GradientDataEventArgs(GradientData, false));
            SetRegionValues();
        }

        public ICommand UpperBoundChangeCompleteCommand { get; private set; }

        private void DoUpperBoundChangeComplete(object param)
        {
            ServiceManager.GetService<IEventAggregator>().GetEvent<GradientDataChangedEvent>().Publish(new GradientDataEventArgs(GradientData, false));
            SetRegionValues();
        }

        public ICommand LowerBoundValueEnteredCommand { get; private set; }

        private void DoLowerBoundValueEntered(object param)
        {
            ServiceManager.GetService<IEventAggregator>().GetEvent<GradientDataChangedEvent>().Publish(new GradientDataEventArgs(GradientData, false));
            SetRegionValues();
        }

        public ICommand UpperBoundValueEnteredCommand { get; private set; }

        private void DoUpperBoundValueEntered(object param)
        {
            ServiceManager.GetService<IEventAggregator>().GetEvent<GradientDataChangedEvent>().Publish(new GradientDataEventArgs(GradientData, false));
            SetRegionValues();
        }

        public ICommand FlipGradientCommand { get; private set; }

        /// <summary>
        /// Mirrors the gradient about its middle: each region's ratios become one minus the
        /// opposite edge, so 0.2–0.5 becomes 0.5–0.8, and its colours are swapped so each colour
        /// moves with its edge.
        /// </summary>
        private void DoFlipGradient(object param)
        {
            for (int index = 0; index < gradientData.Regions.Count; index++)
            {
                double startRatio = gradientData.Regions[index].StartRatio;

                gradientData.Regions[index].StartRatio = 1 - gradientData.Regions[index].EndRatio;
                gradientData.Regions[index].EndRatio = 1 - startRatio;
            }

            foreach (GradientRegion region in gradientData.Regions)
            {
                Color startColor = region.StartColor;
                region.StartColor = region.EndColor;
                region.EndColor = startColor;
            }

            // Mirroring reverses the region order, so regions are re-sorted by start and refilled
            // into the same collection, which keeps bindings to that collection.
            List<GradientRegion> sortedRegions = gradientData.Regions.OrderBy(r => r.StartRatio).ToList();
            gradientData.Regions.Clear();
            foreach (GradientRegion region in sortedRegions)
                gradientData.Regions.Add(region);

            ForceDraw();
            ServiceManager.GetService<IEventAggregator>().GetEvent<GradientDataChangedEvent>().Publish(new GradientDataEventArgs(GradientData, false));
        }

        public ICommand ToggleChainingCommand { get; private set; }

        private void DoToggleChaining(object obj)
        {
            ChainRegions = !ChainRegions;
        }

        public ICommand NewGradientCommand { get; private set; }

        /// <summary>
        /// Resets the gradient to one white-to-black region over the whole range.
        /// </summary>
        private void DoNewGradient(object obj)
        {
            GradientData.Regions.Clear();
            GradientData.Regions.Add(new GradientRegion
            {
                StartColor = Colors.White,
                EndColor = Colors.Black,
                StartRatio = 0,
                EndRatio = 1
            });
            ForceDraw();
            ServiceManager.GetService<IEventAggregator>().GetEvent<GradientDataChangedEvent>().Publish(new GradientDataEventArgs(GradientData, false));
        }

        public ICommand SavePresetCommand { get; private set; }

        /// <summary>
        /// Overwrites the selected preset's file with the current regions; with no preset selected
        /// it falls back to Save As, and the preset named Default is refused.
        /// </summary>
        private void DoSavePreset(object obj)
        {
            if (selectedPreset == null)
            {
                DoSaveAsPreset(obj);
                return;
            }

            if (SelectedPreset.Name == "Default")
            {
                windowManager.ShowWarning(TranslationManager.Instance.Translate("Cannot_modify_the_default_preset"));
                return;
            }

            ColorSettings preset = new ColorSettings();
            preset.Name = selectedPreset.Name;
            preset.ColorRegions = new List<GradientRegion>();
            // The editor's own region objects are added, not copies as in DoSaveAsPreset.
            foreach (GradientRegion region in GradientData.Regions)
                preset.ColorRegions.Add(region);

            // RemoveGradient may select a neighbouring preset and load its regions; the regions
            // for the new preset were collected above, and selecting it next loads them back into
            // the editor.
            RemoveGradient(selectedPreset);
            Presets.Add(preset);
            SelectedPreset = preset;
            // File name is the preset name plus .ColourSettings under GradientsPath, the same form
            // LoadPresets and DoDeletePreset use; the rewritten preset stays at the end of the
            // list.
            preset.Save(string.Format("{0}/{1}.ColourSettings", fileManager.GradientsPath, preset.Name));
            NotifyPropertyChanged(() => Presets);
            windowManager.ShowInfo(TranslationManager.Instance.Translate("Gradient_saved"));
        }

        public ICommand DeletePresetCommand { get; private set; }

        /// <summary>
        /// Deletes the preset's file and list entry after confirmation, after which the entry
        /// before it becomes selected; with nothing selected it resets to a new gradient instead.
        /// </summary>
        private void DoDeletePreset(object obj)
        {
            if (SelectedPreset != null)
            {
                if (SelectedPreset.Name == "Default")
                {
                    windowManager.ShowWarning(TranslationManager.Instance.Translate("Cannot_delete_the_default_preset"));
                    return;
                }

                if (windowManager.Confirm(TranslationManager.Instance.Translate("Are_you_sure_you_want_to_delete_this_preset")))
                {
                    File.Delete(string.Format("{0}/{1}.ColourSettings", fileManager.GradientsPath, selectedPreset.Name));
                    RemoveGradient(selectedPreset);
                }
            }
            else
            {
                DoNewGradient(null);
            }
            // The redraw runs whether or not the deletion was confirmed.
            ForceDraw();
        }

        public ICommand SaveAsPresetCommand { get; private set; }

        /// <summary>
        /// Asks for a name, rejects characters not allowed in file names and refuses an existing
        /// file, so Save As never overwrites. Regions are copied one by one so later edits leave
        /// the saved preset unchanged.
        /// </summary>
        private void DoSaveAsPreset(object obj)
        {
            GradientNameDialogViewModel dialog = new GradientNameDialogViewModel();
            bool? result = windowManager.ShowDialog(TranslationManager.Instance.Translate("Save_As"), "Views/Images/tb_save.png", dialog);

            if (result == true)
            {
                if (IsValidFilename(dialog.GradientName))
                {
                    try
                    {
                        string fileName = string.Format("{0}/{1}.ColourSettings", fileManager.GradientsPath, dialog.GradientName);
                        if (!File.Exists(fileName))
                        {
                            ColorSettings preset = new ColorSettings();
                            preset.Name = dialog.GradientName;
                            preset.ColorRegions = new List<GradientRegion>();
                            foreach (GradientRegion region in GradientData.Regions)
                            {
                                GradientRegion copy = new GradientRegion
                                {
                                    StartColor = region.StartColor,
                                    EndColor = region.EndColor,
                                    StartRatio = region.StartRatio,
                                    EndRatio = region.EndRatio
                                };
                                preset.ColorRegions.Add(copy);
                            }

                            // The file is written before the list changes, so a failed write shows
                            // its message and leaves the list as it was.
                            preset.Save(fileName);
                            Presets.Add(preset);
                            // Keeps the list in name order; selecting the preset afterwards
                            // reapplies its regions to the editor.
                            ReorderGradients();
                            SelectedPreset = preset;
                            NotifyPropertyChanged(() => Presets);
                        }
                        else
                        {
                            windowManager.ShowWarning(TranslationManager.Instance.Translate("Preset_already_exists"));
                        }
                    }
                    catch (Exception ex)
                    {
                        windowManager.ShowWarning(ex.Message);
                    }
                }
                else
                {
                    windowManager.ShowWarning(TranslationManager.Instance.Translate("Filename_is_not_valid"));
                }
            }
        }

        public ICommand SplitSelectedCommand { get; private set; }

        /// <summary>
        /// Splits the selected region at its midpoint: it keeps the first half and a new region
        /// inserted after it takes the second half, the two meeting at the mid colour. Example:
        /// 0.2–0.6 from white to black gives 0.2–0.4 white to grey 128 and 0.4–0.6 grey 128 to
        /// black.
        /// </summary>
        private void DoSplitSelected(object obj)
        {
            if (SelectedRegion != null)
            {
                int index = GradientData.Regions.IndexOf(SelectedRegion);
                GradientRegion region = GradientData.Regions[index];
                double halfWidth = (region.EndRatio - region.StartRatio) / 2;
                Color midColor = GetMidColor(region.StartColor, region.EndColor);

                GradientRegion newRegion = new GradientRegion
                {
                    EndRatio = region.EndRatio,
                    StartRatio = region.StartRatio + halfWidth,
                    EndColor = region.EndColor,
                    StartColor = midColor
                };

                region.EndRatio = region.StartRatio + halfWidth;
                region.EndColor = midColor;
                GradientData.Regions.Insert(index + 1, newRegion);
                ForceDraw();
                UpdateGradientData();
            }
        }

        public ICommand RemoveSelectedCommand { get; private set; }

        private void DoRemoveSelected(object obj)
        {
            // The last remaining region is never removed. Neighbours stretch over the gap:
            // removing the first makes the next start at 0, removing the last makes the previous
            // end at 1, and removing a middle one moves the following region's start back to the
            // previous region's end.
            if (SelectedRegion != null && GradientData.Regions.Count > 1)
            {
                int index = GradientData.Regions.IndexOf(SelectedRegion);
                if (index == 0)
                {
                    GradientData.Regions.RemoveAt(index);
                    SelectedRegion = GradientData.Regions[index];
                    SelectedRegion.StartRatio = 0;
                }
                else if (index == GradientData.Regions.Count - 1)
                {
                    GradientData.Regions.RemoveAt(index);
                    index--;
                    SelectedRegion = GradientData.Regions[index];
                    SelectedRegion.EndRatio = 1;
                }
                else
                {
                    GradientData.Regions.RemoveAt(index);
                    // After RemoveAt the following region has shifted into this index, so it
                    // becomes the selection.
                    SelectedRegion = GradientData.Regions[index];
                    SelectedRegion.StartRatio = GradientData.Regions[index - 1].EndRatio;
                    if (chainRegions)
                        SelectedRegion.StartColor = GradientData.Regions[index - 1].EndColor;
                }
            }
            // Redraw and texture rebuild run even when nothing was removed.
            ForceDraw();
            UpdateGradientData();
        }

        public ICommand CopySelectedLeftCommand { get; private set; }

        /// <summary>
        /// Copies the end colour onto the start; going through the property updates the region and,
        /// with chaining on, its neighbour.
        /// </summary>
        private void DoCopySelectedLeft(object obj)
        {
            if (SelectedRegion != null)
            {
                SelectedRegionStartColor = SelectedRegionEndColor;
                CheckChainedRegions();
                ForceDraw();
            }
        }

        public ICommand CopySelectedRightCommand { get; private set; }

        /// <summary>
        /// Copies the start colour onto the end through the property, which writes it to the
        /// region.
        /// </summary>
        private void DoCopySelectedRight(object obj)
        {
            if (SelectedRegion != null)
            {
                SelectedRegionEndColor = SelectedRegionStartColor;
                CheckChainedRegions();
                ForceDraw();
            }
        }

        public ICommand FlipSelectedCommand { get; private set; }

        /// <summary>
        /// Swaps the selected region's colours through the properties, each of which writes to the
        /// region.
        /// </summary>
        private void DoFlipSelected(object obj)
        {
            if (selectedRegion != null)
            {
                Color endColor = SelectedRegionEndColor;
                SelectedRegionEndColor = SelectedRegionStartColor;
                SelectedRegionStartColor = endColor;
                CheckChainedRegions();
                ForceDraw();
            }
        }

        #endregion

        #region Methods

        private void SubscribeEvents()
        {
            // Unit changes published elsewhere flow into ActiveMeasurementUnit; tool activation
            // decides which status bar is shown.
            ServiceManager.GetService<IEventAggregator>().GetEvent<ToolItemActivatedEvent>().Subscribe(OnToolItemActivated);
            ServiceManager.GetService<IEventAggregator>().GetEvent<MeasurementUnitChangedEvent>().Subscribe(OnMeasurementUnitActivated);
        }

        private void OnMeasurementUnitActivated(MeasurementUnitEventArgs obj)
        {
            ActiveMeasurementUnit = obj.MeasurementUnit;
        }

        private void OnToolItemActivated(ToolItemEventArgs obj)
        {
            // Every tool item receives this event; only the one that was activated installs its
            // status bar.
            if (obj.ViewModel == this)
                ServiceManager.GetService<IWindowManagerService>().SetStatusBar(StatusBar);
        }

        private void ConfigureWindow()
        {
            Title = TranslationManager.Instance.Translate("Colour_Scheme");
            DefaultDock = DockLocation.Right;
            DockGroup = "RIGHT_UPPER_TOOLS";

        }

        private void CreateStatusBar()
        {
            StatusBar = new StatusBarViewModel();
            StatusBar.StatusText = TranslationManager.Instance.Translate("Ready");
        }

        public void UpdateGradientData()
        {
            GradientData.CreateTextureData();
        }

        /// <summary>
        /// Raises the value to RangeMinimum, then caps it at UpperBound − 0.0001, so the lower
        /// bound always ends strictly below the upper and the ratio divisions get a positive range;
        /// with upper 50 a request of 60 becomes 49.9999.
        /// </summary>
        private void SetLowerBound(double value, bool raiseGradientEvent)
        {
            if (value < GradientData.RangeMinimum)
                value = GradientData.RangeMinimum;
            if (value >= GradientData.UpperBound)
                value = GradientData.UpperBound - 0.0001;

            GradientData.LowerBound = value;
            RaiseBoundsUpdated();

            if (raiseGradientEvent)
                ServiceManager.GetService<IEventAggregator>().GetEvent<GradientDataChangedEvent>().Publish(new GradientDataEventArgs(GradientData, false));

            SetRegionValues();
        }

        /// <summary>
        /// Caps at RangeMaximum, then raises to at least LowerBound + 0.0001; with lower 20 a
        /// request of 10 becomes 20.0001.
        /// </summary>
        private void SetUpperBound(double value, bool raiseGradientEvent)
        {
            if (value > GradientData.RangeMaximum)
                value = GradientData.RangeMaximum;
            if (value <= GradientData.LowerBound)
                value = GradientData.LowerBound + 0.0001;

            GradientData.UpperBound = value;
            RaiseBoundsUpdated();

            if (raiseGradientEvent)
                ServiceManager.GetService<IEventAggregator>().GetEvent<GradientDataChangedEvent>().Publish(new GradientDataEventArgs(GradientData, false));

            SetRegionValues();
        }

        /// <summary>
        /// All five properties derive from the stored bounds and the unit, so any bound change
        /// re-notifies them together.
        /// </summary>
        public void RaiseBoundsUpdated()
        {
            NotifyPropertyChanged(() => UpperBound);
            NotifyPropertyChanged(() => LowerBound);
            NotifyPropertyChanged(() => UpperBoundSlider);
            NotifyPropertyChanged(() => LowerBoundSlider);
            NotifyPropertyChanged(() => RulerBounds);
        }

        /// <summary>
        /// Turns ratios into absolute millimetre positions: bounds 10 and 110 with ratios 0.25 and
        /// 0.5 give 35 and 60. Fields are written directly so the clamping setters don't run and
        /// don't rewrite neighbour ratios; nothing happens with no selection.
        /// </summary>
        public void SetRegionValues()
        {
            if (selectedRegion != null)
            {
                double range = GradientData.UpperBound - GradientData.LowerBound;
                double start = selectedRegion.StartRatio * range + GradientData.LowerBound;
                double end = selectedRegion.EndRatio * range + GradientData.LowerBound;
                regionStartValue = start;
                regionEndValue = end;
                NotifyPropertyChanged(() => RegionStartValue);
                NotifyPropertyChanged(() => RegionEndValue);
            }
        }

        private void SelectDefaultRegion()
        {
            SelectedRegion = null;
        }

        /// <summary>
        /// Copies the selected region's edge colours onto the touching edges of its neighbours when
        /// chaining is on.
        /// </summary>
        private void CheckChainedRegions()
        {
            int index = GradientData.Regions.IndexOf(SelectedRegion);
            if (chainRegions && index > 0)
                GradientData.Regions[index - 1].EndColor = SelectedRegion.StartColor;
            if (chainRegions && index < GradientData.Regions.Count - 1)
                GradientData.Regions[index + 1].StartColor = SelectedRegion.EndColor;
        }

        /// <summary>
        /// The DrawCounter change notification tells bound views to redraw, and texture data is
        /// rebuilt from the current regions.
        /// </summary>
        private void ForceDraw()
        {
            DrawCounter++;
            GradientData.CreateTextureData();
        }

        /// <summary>
        /// Returns new region objects so callers can change them without affecting the editor.
        /// </summary>
        public List<GradientRegion> GetRegions()
        {
            List<GradientRegion> regions = new List<GradientRegion>();
            foreach (GradientRegion region in GradientData.Regions)
            {
                GradientRegion copy = new GradientRegion
                {
                    StartRatio = region.StartRatio,
                    EndRatio = region.EndRatio,
                    StartColor = region.StartColor,
                    EndColor = region.EndColor
                };
                regions.Add(copy);
            }
            return regions;
        }

        /// <summary>
        /// Renders all regions into a 2 by 1024 bitmap at 96 DPI, where device-independent size
        /// equals pixels, and returns the raw pixel rows. Stride is 2 × 4 = 8 bytes per row, giving
        /// 8192 bytes in all.
        /// </summary>
        public byte[] GetGradientTextureData()
        {
            DrawingVisual visual = new DrawingVisual();
            RenderTargetBitmap bitmap = new RenderTargetBitmap(2, 1024, 96, 96, PixelFormats.Default);

            using (DrawingContext context = visual.RenderOpen())
            {
                Rect bounds = new Rect(0, 0, 2, 1024);
                // The clip keeps region drawing inside the bitmap area.
                context.PushClip(new RectangleGeometry(bounds));
                foreach (GradientRegion region in GradientData.Regions)
                    region.Draw(context, bounds, false, false, false);
                context.Pop();
            }

            bitmap.Render(visual);
            int stride = (int)(bitmap.Width * 4);
            byte[] pixels = new byte[(int)bitmap.Height * stride];
            bitmap.CopyPixels(pixels, stride, 0);
            return pixels;
        }

        /// <summary>
        /// Reads every file in the gradients folder whose name ends in .coloursettings in any
        /// letter case, then selects the preset named Default, otherwise the first one; that
        /// selection applies its regions to the editor.
        /// </summary>
        public void LoadPresets()
        {
            Presets.Clear();
            foreach (string file in Directory.GetFiles(fileManager.GradientsPath))
            {
                if (file.ToLower().EndsWith(".coloursettings"))
                {
                    ColorSettings preset = new ColorSettings();
                    preset.Load(file);
                    Presets.Add(preset);
                }
            }

            SelectedPreset = Presets.FirstOrDefault(x => x.Name == "Default");
            if (SelectedPreset == null && Presets.Count > 0)
                SelectedPreset = Presets[0];
        }

        /// <summary>
        /// Matches by name rather than by reference and removes the first match, then selects the
        /// entry before it, or the new first entry when index 0 was removed: removing index 2
        /// selects index 1. An unknown name changes nothing.
        /// </summary>
        private void RemoveGradient(ColorSettings gradient)
        {
            int index = -1;
            for (int i = 0; i < Presets.Count; i++)
            {
                if (gradient.Name == Presets[i].Name)
                {
                    index = i;
                    break;
                }
            }

            if (index < 0)
                return;
            Presets.RemoveAt(index);
            if (Presets.Count > 0)
            {
                index--;
                if (index < 0)
                    index = 0;
                SelectedPreset = Presets[index];
            }
        }

        /// <summary>
        /// Refills the same collection in name order so bound lists keep their source.
        /// </summary>
        private void ReorderGradients()
        {
            List<ColorSettings> orderedPresets = Presets.OrderBy(k => k.Name).ToList();
            Presets.Clear();
            foreach (ColorSettings preset in orderedPresets)
                Presets.Add(preset);
        }

        /// <summary>
        /// Averages each channel with integer maths that truncates toward zero: white to black
        /// gives 255 + (−255 / 2) = 128. FromRgb makes the result fully opaque.
        /// </summary>
        private Color GetMidColor(Color startColor, Color endColor)
        {
            return Color.FromRgb(
                (byte)(startColor.R + (endColor.R - startColor.R) / 2),
                (byte)(startColor.G + (endColor.G - startColor.G) / 2),
                (byte)(startColor.B + (endColor.B - startColor.B) / 2));
        }

        /// <summary>
        /// A name passes only if it contains none of the characters Path.GetInvalidFileNameChars
        /// reports.
        /// </summary>
        private bool IsValidFilename(string name)
        {
            foreach (char invalidChar in Path.GetInvalidFileNameChars())
            {
                if (name.Contains(invalidChar))
                    return false;
            }
            return true;
        }

        #endregion

    }
}
