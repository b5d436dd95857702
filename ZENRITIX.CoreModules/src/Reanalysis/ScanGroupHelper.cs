/*
 * Creates scan groups and unpacks a group's stored layer-name string into ScanGroupLayer records
 * through LayoutController.
 */
using System;
using System.Collections.Generic;

using ZENRITIX.Data;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Controllers;
using ZENRITIX.CoreModules.Controls;

using Milabex.WPF.Controls;
using Milabex.WPF.Controls.RenderControl;
using Milabex.WPF.Services;

using System.Windows;
using Milabex.WPF.Mvvm;

namespace ZENRITIX.CoreModules.Reanalysis
{
	public static class ScanGroupHelper
	{
        public static void CheckCreateScanGroupLayers(Scan scan)
        {
			using (LayoutController layoutController = new LayoutController())
			{
				var scanGroup = layoutController.GetScanGroup(scan.ScanGroupId);
				// LayerNames holds entries such as "Wall:3|Top:1", and each entry becomes an
				// imported layer with that name and measurement type. An entry without a colon, or
				// with a type that is not an integer, throws. Clearing the string afterwards makes
				// a repeat call do nothing.
				if (!String.IsNullOrWhiteSpace(scanGroup.LayerNames))
				{
					var layers = scanGroup.LayerNames.Split('|');
					foreach (var layer in layers)
					{
						var parts = layer.Split(':');
						var scangroupLayer = new ScanGroupLayer()
						{
							ScanGroupId = scanGroup.Id,
							LayerName = parts[0],
							MeasurementType = int.Parse(parts[1]),
							ImportedLayer = true
						};
						layoutController.AddScanGroupLayer(scangroupLayer);
					}
					scanGroup.LayerNames = "";
					layoutController.UpdateScanGroup(scanGroup);
				}
			}
		}

        public static void CreateScanGroup(Layout layout, View view, ViewLayer viewLayer, List<Scan> scans, string scanGroupName, Milabex.Core.DeviceType deviceType, ZENRITIX.Data.MeasurementDataType measurementType)
		{
			using (LayoutController layoutController = new LayoutController())
			{
				// The new group starts with an empty layer string and session index 1, and is tied
				// to the layout and the device type.
				ScanGroup scanGroup = new ScanGroup()
				{
					DeviceId = (int)deviceType,
					LayerNames = "",
					Name = scanGroupName,
					SessionIndex = 1,
					LayoutId = layout.Id
				};

				layoutController.AddScanGroup(scanGroup);
			}
		}
	}
}
