using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using ZENRITIX.Core;
using Milabex.WPF.Services;
using ZENRITIX.Core.Services;
using System.Globalization;
using ZENRITIX.CoreModules.Graphics;
using ZENRITIX.Data.Model;

/// <summary>
/// This helper class analyses a known set of scans and generates views for them.
/// The analyzer creates ScanGroups based on the number of ScanLayers in the Scan objects.
/// The analyzer performs the following steps:
/// 
/// 1. SortScansByDevice - Scans are sorted according to DeviceId
/// 2. AnalyzeScans - Each list of Scans is analyzed with their groups of ScanLayers
/// 3. Update the ScanLayoutInfos with created ScanGroupIds
/// 4. Update the Scans with created ScanGroupIds
/// 5. Create Views for the new data structure:
///    a) Get a list of current ScanLayers from scanManager.ListScanLayers
///    b) Create a first View for each scanLayer, with GateName == ViewName and ScanLayer.Gatetype == ViewLayer.MeasurementType
///    c) Look for all other layers of same GateName in scanGroups.
///    d) Add a ViewLayer for each ScanGroup that contains the ScanLayer GateName.
/// </summary>
namespace ZENRITIX.CoreModules.Services
{
    public class ScanGroupAnalyzer
    {
        private List<ScanGroup> scanGroups = new List<ScanGroup>();
        private Dictionary<int, List<Scan>> scansByDevice = new Dictionary<int, List<Scan>>();
        private int sessionIndex;
        private int groupIndex;

        private void SortScansByDevice(ScanManager scanManager)
        {
            using (ScanController scanController = new ScanController())
            using (LayoutController layoutController = new LayoutController())
            {
                foreach (ScanLayoutInfo scanLayoutInfo in scanManager.ListScans())
                {
                    Scan scan = scanController.GetScan(scanLayoutInfo.ScanId);
                    if (scan.DeviceId == null)
                    {
                        if (scan.SourceType == "IMAGE")
                        {
                            scan.DeviceId = 9998;
                        }
                        else
                        {
                            scan.DeviceId = 99999;
                        }
                    }
                    if (!scansByDevice.ContainsKey((int)scan.DeviceId))
                    {
                        scansByDevice.Add((int)scan.DeviceId, new List<Scan>());
                    }
                    scansByDevice[(int)scan.DeviceId].Add(scan);
                }
            }
        }

        private void UpdateScanLayoutInfoWithScanGroupId(ScanManager scanManager)
        {
            using (ScanController scanController = new ScanController())
            using (LayoutController layoutController = new LayoutController())
            {
                foreach (ScanLayoutInfo scanLayoutInfo in scanManager.ListScans())
                {
                    Scan scan = scanController.GetScan(scanLayoutInfo.ScanId);
                    scanLayoutInfo.ScanGroupId = scan.ScanGroupId;
                    layoutController.UpdateScanLayoutInfo(scanLayoutInfo);
                }
            }
        }

        /// <summary>
        /// Create views and viewlayers for the event data if this was loaded from a legacy file
        /// </summary>
        public bool CreateViewsForLegacyData(Layout layout, ScanManager scanManager, List<ScanLayer> scanLayers)
        {
            IWindowManagerService windowManagerService = ServiceManager.GetService<IWindowManagerService>();
            windowManagerService.WaitOutputWriteln("Checking for legacy data", false);

            using (ScanController scanController = new ScanController())
            using (LayoutController layoutController = new LayoutController())
            {
                if (scanManager.Count > 0 && layoutController.ListScanGroups(layout).Count == 0)    // If we have no scan groups we loaded an existing legacy file
                {
                    windowManagerService.WaitOutputWriteln("No scan groups found - analysing existing scans.", false);

                    // Sort scans by device - we will only compare scans with same device
                    SortScansByDevice(scanManager);         // Creates a list of scans, one for each device (for comparison checking)

                    foreach (int deviceId in scansByDevice.Keys)
                    {
                        AnalyzeScans(deviceId, layout, scansByDevice[deviceId]);
                    }

                    // Update scanLayoutInfos with new ScanGroupId
                    UpdateScanLayoutInfoWithScanGroupId(scanManager);
                    
                    // Create Views Setup
                    // Create one view for each ScanLayer
                    // Create a ViewLayer for each instance of this ScanLayer in the ScanGroups

                    // This works with legacy data since the gate names in the xml file are the same as the scan layer names in the database

                    foreach (ScanLayer scanLayer in scanLayers)
                    {
                        View view = new View()
                        {
                            CompositionMode = (int)BlendMode.Minimum,
                            LayoutId = layout.Id,
                            Name = ViewNameHelper.MakeSafeName(scanLayer.GateName),
                            MeasurementTypeUnits = (int)ZENRITIX.Data.MeasurementDataTypeUnits.Indeterminate
                        };

                        layoutController.AddView(view);

                        foreach (ScanGroup scanGroup in scanGroups)
                        {
                            foreach (string layerName in scanGroup.LayerNames.Split('|'))
                            {
                                string safeScanLayerName = ViewNameHelper.MakeSafeName(scanLayer.GateName);

                                if (layerName.StartsWith(safeScanLayerName + ":"))
                                {
                                    string[] layerSplit = layerName.Split(':');
                                    ViewLayer viewLayer = new ViewLayer()
                                    {
                                        ViewId = view.Id,
                                        GateName = ViewNameHelper.MakeSafeName(safeScanLayerName),
                                        ScanGroupId = scanGroup.Id,
                                        MeasurementType = int.Parse(layerSplit[1], CultureInfo.InvariantCulture)
                                    };

                                    layoutController.AddViewLayer(viewLayer);
                                }
                            }
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Organize our stored scans into views
        /// (this method replaces the old CreateData)
        /// </summary>
        public List<ScanGroup> AnalyzeScans(int deviceId, Layout layout, List<Scan> scans)
        {
            List<ScanGroup> deviceScanGroups = new List<ScanGroup>();
            LoadExistingScanGroups(layout);
            sessionIndex = 0;

            using (ScanController scanController = new ScanController())
            using (LayoutController layoutController = new LayoutController())
            {
                // Fetch all saved scans and make association with session datasets
                foreach (Scan scan in scans)
                {
                    List<ScanLayer> scanLayers = scanController.ListScanLayers(scan);
                    ScanGroup checkScanGroup = FindScanGroup(deviceId, scanLayers);
                    if (checkScanGroup == null)
                    {
                        checkScanGroup = CreateScanGroup(deviceId, layout, scanLayers);
                        layoutController.AddScanGroup(checkScanGroup);
                        scanGroups.Add(checkScanGroup);
                    }

                    if (!deviceScanGroups.Contains(checkScanGroup))
                    {
                        deviceScanGroups.Add(checkScanGroup);
                    }

                    scan.ScanGroupId = checkScanGroup.Id;
                    scanController.UpdateScan(scan);
                }
            }
            return deviceScanGroups;
        }

        /// <summary>
        /// Get a unique string from a list of scan layers
        /// </summary>
        private string GetLayerNamesAsString(List<ScanLayer> scanLayers)
        {
            StringBuilder sb = new StringBuilder();
            
            // Ensure that names are always in the same order
            foreach (ScanLayer scanLayer in scanLayers.OrderBy(o => o.GateName))
            {
                if (sb.Length > 0)
                {
                    sb.Append("|");
                }
                sb.Append(scanLayer.GateName);
                sb.Append(":");
                sb.Append(scanLayer.GateType);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Load all current ScanGroups in the layout, so that new groups are not created if they are redundant
        /// </summary>
        private void LoadExistingScanGroups(Layout layout)
        {
            using (LayoutController layoutController = new LayoutController())
            {
                scanGroups.Clear();
                scanGroups.AddRange(layoutController.ListScanGroups(layout));
            }
            groupIndex = scanGroups.Count;
        }

        private ScanGroup FindScanGroup(int deviceId, List<ScanLayer> layers)
        {
            string layerNames = GetLayerNamesAsString(layers);

            foreach (ScanGroup scanGroup in scanGroups)
            {
                if (scanGroup.LayerNames == layerNames
                    && scanGroup.DeviceId == deviceId)
                {
                    return scanGroup;
                }
            }
            return null;
        }

        /// <summary>
        /// Create a ScanGroup
        /// </summary>
        private ScanGroup CreateScanGroup(int deviceId, Layout layout, List<ScanLayer> layers)
        {
            sessionIndex++;                     
            groupIndex++;

            ScanGroup scanGroup = new ScanGroup
            {
                Name = "Data Group " + groupIndex,
                LayoutId = layout.Id,
                DeviceId = deviceId,
                SessionIndex = sessionIndex,
                LayerNames = GetLayerNamesAsString(layers)
            };

            return scanGroup;
        }
    }
}
