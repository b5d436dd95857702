/*
 * Drives the scan import wizard. StartImportWizard opens the wizard when a license is valid and
 * keeps its view model, which ImportData reads later, so the wizard must be started first.
 * ImportData copies the wizard's choices into ImportOptions and runs ImportDataAsync on a worker
 * thread. That step picks or creates the layout, runs the importer, auto-tiles, groups the scans,
 * links the layout items to their groups and makes sure a view exists. ImportData then builds one
 * layer-to-view binding per imported layer for the wizard. The boundViews field carries matched
 * views from ImportData into FindViewLayerBinding.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ZENRITIX.Core.Dialogs;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards;
using ZENRITIX.CoreModules.ViewModels.Tools;
using ZENRITIX.Data;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Devices;
using ZENRITIX.LicenseServer.Data;
using Milabex.Core;
using Milabex.WPF.Services;

namespace ZENRITIX.CoreModules.Services
{
    public class ImportManagerService : Service, IImportManagerService
    {
        /// <summary>
        /// Shared between StartImportWizard and ImportData, and null until a wizard has been
        /// opened.
        /// </summary>
        private ImportDataWizardDialogViewModel activeDataWizardDialogViewModel;
        /// <summary>
        /// Views matched to at least one imported layer during the last ImportData run. It may hold
        /// the same view more than once.
        /// </summary>
        private List<View> boundViews;
        private ImportResult lastImportResult;

        public void StartImportWizard(Inspection inspection, Layout layout)
        {
            try
            {
                // Without a valid license only a warning is shown, and no wizard view model is
                // created.
                if (LicensingClient.FoundValidLicense)
                {
                    activeDataWizardDialogViewModel = new ImportDataWizardDialogViewModel(inspection, layout);
                    ServiceManager.GetService<IWindowManagerService>().ShowWizard("Import Scans",
                        @"\Views\Images\Toolbar\folder_go.png", activeDataWizardDialogViewModel);
                }
                else
                {
                    ServiceManager.GetService<IWindowManagerService>().ShowWarning("License is not valid - Importing data is disabled");
                }
            }
            catch (Exception ex)
            {
                ServiceManager.GetService<IWindowManagerService>().ShowException(ex, true);
            }
        }

        /// <summary>
        /// The method is async void, so callers cannot await it. Failures, including those after
        /// the await, surface only through the catch below, and the wizard's ImportCompleted flag
        /// marks success.
        /// </summary>
        public async void ImportData(Inspection inspection, Layout layout)
        {
            try
            {
            ServiceManager.GetService<IEventAggregator>().GetEvent<ImportStartedEvent>().Publish(
                new ImportStartedEventArgs(inspection, layout));

            // Repeat count and overlaps are cast to int, which truncates toward zero, so 2.7
            // becomes 2. Subfolders are always included, and the offset starts at the origin.
            var importOptions = new ImportOptions()
            {
                AutoTile = activeDataWizardDialogViewModel.AutomaticallyTileScans,
                Orientation = activeDataWizardDialogViewModel.TileDirection,
                TileRepeat = activeDataWizardDialogViewModel.TileRepeat,
                RepeatCount = (int)activeDataWizardDialogViewModel.TileRepeatCount,
                CreateNewLayout = activeDataWizardDialogViewModel.CreateNewLayout,
                SelectedLayout = activeDataWizardDialogViewModel.SelectedLayout,
                NewLayoutName = activeDataWizardDialogViewModel.NewLayoutName,
                SortByFileName = activeDataWizardDialogViewModel.SortByFileName,
                SortByCreationDate = activeDataWizardDialogViewModel.SortByCreateDate,
                SortDescending = activeDataWizardDialogViewModel.SortDescending,
                TileOverlapX = (int)activeDataWizardDialogViewModel.TileOverlapX,
                TileOverlapY = (int)activeDataWizardDialogViewModel.TileOverlapY,
                IncludeSubfolders = true,
                ImportOffset = new Point(0,0),
                SpecificFileImport = activeDataWizardDialogViewModel.SpecificFileImport,
                SelectedImporter = activeDataWizardDialogViewModel.SelectedImporter,
                TargetInspection = inspection,
                TargetLayout = layout,
                SourceFiles = activeDataWizardDialogViewModel.SourceFiles,
                SourceFolder = activeDataWizardDialogViewModel.SourceFolder
            };

            // The custom origin is stored as global settings keyed by the layout's id and defaults
            // to 0. Y is negated to match AutoTiler's downward-negative axis, so a CustomOriginY
            // of 200 gives an offset Y of -200.
            if (activeDataWizardDialogViewModel.LayoutCustomOrigin && layout != null)
            {
                using (var cc = new ConfigurationController())
                {
                    double x = cc.GetGlobalSettingValueOrDefault<double>("CustomOriginX", layout.Id,
                                                     (int)ZENRITIX.Data.Model.ObjectType.Layout, 0);
                    double y = cc.GetGlobalSettingValueOrDefault<double>("CustomOriginY", layout.Id,
                                                     (int)ZENRITIX.Data.Model.ObjectType.Layout, 0);
                    importOptions.ImportOffset = new Point(x,-y);
                }
            }

            ICustomImportOptions customImportOptions = null;
            // The importer's own options come from the DataContext of the wizard's options
            // content. If that object does not implement ICustomImportOptions, the cast throws and
            // the catch below reports it.
            if (activeDataWizardDialogViewModel.ImportOptionsContent != null)
            {
                customImportOptions = (ICustomImportOptions)activeDataWizardDialogViewModel.ImportOptionsContent.DataContext;
            }
            var importTask = ImportDataAsync(importOptions, customImportOptions);
            await importTask;
            // The task has already finished at this point, so Result does not block.
            lastImportResult = importTask.Result;

            var msg = string.Format("Import completed @ {0}", DateTime.Now.ToString());
            activeDataWizardDialogViewModel.WriteProgress(msg, ProgressMessageType.Information);
            activeDataWizardDialogViewModel.ImportResult = importTask.Result;

            // This placeholder is shown in the bindings for layers that have no matching view.
            var noSelectedView = new View { Name = "None" };

            boundViews = new List<View>();
            using (LayoutController lc = new LayoutController())
            {
                List<View> views = lc.ListViews(importTask.Result.Layout);
                List<LayerViewBinding> bindings = new List<LayerViewBinding>();
                foreach (var sg in activeDataWizardDialogViewModel.ImportResult.ScanGroups)
                {
                    // LayerNames holds entries separated by '|', each in the form name:type, where
                    // type is an integer MeasurementDataType. For example, "A:3|B:5" yields two
                    // bindings. An entry without ':' or with a non-numeric type throws, and the
                    // catch reports it.
                    string[] layers = sg.LayerNames.Split(new[] { '|' });
                    foreach (string layer in layers)
                    {
                        string[] parts = layer.Split(new[] { ':' });
                        MeasurementDataType measurementType = (MeasurementDataType)Int32.Parse(parts[1], CultureInfo.InvariantCulture);
                        MeasurementDataTypeUnits units = MeasurementDataTypeHelper.GetUnitsForMeasurementType(measurementType);
                        
                        // Each lookup opens its own controller and lists the layers of every view,
                        // so the cost grows with layers times views.
                        View view = FindViewForLayer(sg, layer, views);
                        var binding = new LayerViewBinding(activeDataWizardDialogViewModel)
                        {
                            DeviceName = DeviceNameProvider.GetDeviceName((DeviceType)sg.DeviceId),
                            ScanGroup = sg,
                            ScanGroupName = sg.Name,
                            DataSourceName = parts[0],
                            SelectedView = view,
                            MeasurementType = (int)measurementType,
                            DataSourceMeasurementTypeName = MeasurementNameProvider.GetMeasurementTypeName(measurementType),
                            DataSourceMeasurementUnitName = MeasurementNameProvider.GetMeasurementTypeUnitName(units),
                            ViewMeasurementUnitName = ""
                        };
                        binding.EmptyView = noSelectedView;
                        binding.AvailableViewsInternal.AddRange(views);
                        // Unmatched bindings get the placeholder. Matched ones record their view
                        // in boundViews and take their unit name from the view.
                        if (binding.SelectedView == null)
                        {
                            binding.SelectedView = noSelectedView;
                        }
                        else
                        {
                            boundViews.Add(binding.SelectedView);
                            binding.ViewMeasurementUnitName = MeasurementNameProvider.GetMeasurementTypeUnitName(
                                (MeasurementDataTypeUnits)binding.SelectedView.MeasurementTypeUnits);
                        }
                        bindings.Add(binding);
                    }
                }

                // The bindings are added to the wizard sorted by scan group name.
                activeDataWizardDialogViewModel.LayerViewBindings.AddRange(bindings.OrderBy(b => b.ScanGroupName));

                // This second pass must come after LayerViewBindings is filled, because
                // FindViewLayerBinding searches it. For each layer that has a matched view, the
                // view, group name and binding go to the wizard's RemoveViewFromLayerBinding.
                foreach (var sg in activeDataWizardDialogViewModel.ImportResult.ScanGroups)
                {                   
                    string[] layers = sg.LayerNames.Split(new[] { '|' });
                    foreach (string layer in layers)
                    {
                        string[] parts = layer.Split(new[] { ':' });

                        View view = FindViewForLayer(sg, layer, views);
                        if (view != null)
                        {
                            var binding = FindViewLayerBinding(sg, parts[0]);
                            if (binding != null)
                            {
                                activeDataWizardDialogViewModel.RemoveViewFromLayerBinding(view, sg.Name, binding);
                            }
                        }
                    } 
                }
            }
            // Reached only when every earlier step succeeded.
            activeDataWizardDialogViewModel.ImportCompleted = true;
            }
            catch (Exception ex)
            {
                ServiceManager.GetService<IWindowManagerService>().ShowException(ex, true);
            }
        }

        /// <summary>
        /// Looks up the layer's view among boundViews and returns the first binding whose
        /// SelectedView is that view and whose DataSourceName equals layerName. It returns null if
        /// none matches. A binding showing the placeholder never matches, because the placeholder
        /// is not in boundViews.
        /// </summary>
        private LayerViewBinding FindViewLayerBinding(ScanGroup scanGroup, string layerName)
        {
            foreach (LayerViewBinding binding in activeDataWizardDialogViewModel.LayerViewBindings)
            {
                View view = FindViewForLayer(scanGroup, layerName, boundViews);
                if (binding.SelectedView == view && binding.DataSourceName == layerName)
                {
                    return binding;
                }
            }
            return null;
        }

        /// <summary>
        /// Only the part before ':' is compared with GateName, so a bare name and a name:type entry
        /// both work. The first view in list order that has a layer with that gate name in the same
        /// scan group wins, and null means no view matched.
        /// </summary>
        private View FindViewForLayer(ScanGroup scanGroup, string layerInfo, List<View> views)
        {
            string layerName = layerInfo.Split(new char[] { ':' })[0];
            using (var lc = new LayoutController())
            {
                foreach (var view in views)
                {
                    var viewLayers = lc.ListViewLayers(view);

                    foreach (var viewLayer in viewLayers)
                    {
                        if (viewLayer.GateName == layerName && viewLayer.ScanGroupId == scanGroup.Id)
                        {
                            return view;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// All the work runs inside Task.Run, writing to result and to the captured importToLayout,
        /// so the returned result is complete only after the await.
        /// </summary>
        private async Task<ImportResult> ImportDataAsync(ImportOptions standardOptions, ICustomImportOptions customOptions)
        {
            Layout importToLayout = null;
            var result = new ImportResult();

            await Task.Run(() =>
            {
                result.Options = standardOptions;
                result.Inspection = standardOptions.TargetInspection;

                // A new layout is saved at once so that it has an Id before the importer, the scan
                // groups and the default views refer to it.
                if (standardOptions.CreateNewLayout)
                {
                    using (var lc = new LayoutController())
                    {
                        result.Layout = new Layout { InspectionId = result.Inspection.Id, Name = standardOptions.NewLayoutName };
                        lc.AddLayout(result.Layout);
                        lc.SaveChanges();
                        importToLayout = result.Layout;
                    }
                }
                else
                {
                    importToLayout = standardOptions.SelectedLayout;
                    result.Layout = importToLayout;
                }

                // The importer fills result with scans, layers and layout items, either from the
                // chosen file list or from the whole source folder.
                if (standardOptions.SpecificFileImport)
                {
                    // import only selected files 
                    standardOptions.SelectedImporter.ImportFiles(standardOptions.TargetInspection,
                        importToLayout,
                        standardOptions, customOptions, standardOptions.SourceFiles.ToArray(), result);
                }
                else
                {
                    // import all in folder
                    standardOptions.SelectedImporter.ImportFolder(standardOptions.TargetInspection,
                        importToLayout,
                        standardOptions, customOptions,
                        standardOptions.SourceFolder, result);
                }

                // An importer can opt out of tiling, and then the positions it set are kept.
                if (!standardOptions.SelectedImporter.DisableAutoTile)
                {
                    AutoTiler.TileScans(standardOptions, result);
                }

                // analyze data and group into scan groups
                var scanGroupAnalyzer = new ScanGroupAnalyzer();
                // Scan groups are formed from the imported scans using the importer's device id,
                // and each scan gets its ScanGroupId here.
                List<ScanGroup> scanGroups = scanGroupAnalyzer.AnalyzeScans(standardOptions.SelectedImporter.DeviceId,
                                                              importToLayout, result.ImportedScans);
                result.ScanGroups.AddRange(scanGroups);
                using (var lc = new LayoutController())
                {
                    foreach (var item in result.LayoutItems)
                    {
                        if (!(item is ScanLayoutInfo))
                        {
                            continue;
                        }
                        var sli = item as ScanLayoutInfo;
                        // First throws if a layout item refers to a scan that is not in
                        // ImportedScans. The exception passes through the await to ImportData's
                        // catch.
                        var foundScan = result.ImportedScans.Where(s => s.Id == sli.ScanId).First();
                        sli.ScanGroupId = foundScan.ScanGroupId;
                        lc.UpdateScanLayoutInfo(sli);
                    }
                }

                // Check if we have anything to show on layout
                using (var lc = new LayoutController())
                {
                    // Views are created only for a layout that has none, first by the importer. If
                    // the importer returns null or an empty list, a single "Default View" with
                    // Minimum blending is added.
                    if (lc.ListViews(result.Layout).Count == 0)
                    {
                        List<View> newViews = standardOptions.SelectedImporter.CreateDefaultViews(result.Layout, result.ScanGroups);
                        if (newViews == null || newViews.Count == 0)
                        {
                            var defaultView = new View() { LayoutId = result.Layout.Id, Name = "Default View", CompositionMode = (int)ZENRITIX.CoreModules.Graphics.BlendMode.Minimum };
                            lc.AddView(defaultView);
                        }
                    }    
                }       
            });
            return result;
        }
    }
}
