/*
 * Loads the gate definitions for a scan and evaluates them against A-scan data. LoadGates uses the
 * stored gate configuration when there is one: its XML diagram supplies the gates, the measurement
 * info, the material velocity and the sample rate. Without a configuration it falls back to
 * LoadLegacyGates, which builds the gates from the A-scan header. CalculateGates sorts the gates
 * by TrackGateIndex, converts them through ConvertToOpenCLGates, runs the CPU gate kernel over the
 * byte data and writes each result back onto the matching GateInfo.
 */
using ZENRITIX.Data;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.CoreModules.Controls;
using ZENRITIX.CoreModules.Controls.GateEditor;
using ZENRITIX.Core.Services;
using Milabex.DSP;
using Milabex.DSP.UT;
using Milabex.IO.AScan;
using Milabex.WPF.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ZENRITIX.CoreModules.Reanalysis
{
	public static class GateUtil
	{
		public static List<GateInfo> LoadGates(AScanDataHeader ascanDataHeader, View view, Scan scan, out float materialVelocity, out float sampleRate, out GateMeasurementInfo gateMeasurementInfo)
		{
			var gates = new List<GateInfo>();
			materialVelocity = 0;
			sampleRate = 0;

			using (var layoutController = new LayoutController())
			{
				using (var gateController = new GateConfigurationController())
				{
					// The configuration is resolved from the scan, the view and the view layer
					// that belongs to this view and the scan's group.
					ViewLayer viewLayer = layoutController.GetViewLayer(view.Id, scan.ScanGroupId);

					GateConfiguration gateConfiguration = gateController.GetGateConfiguration(scan, view, viewLayer);

					if (gateConfiguration != null)
					{
						XDocument gateDiagram = XDocument.Parse(gateConfiguration.GateDiagram);
						gates = GateMeasurementInfo.LoadGatesFromXML(gateDiagram);

						gateMeasurementInfo = GateMeasurementInfo.CreateFromXML(gateConfiguration.GateDiagram);

						// Single throws unless the diagram holds exactly one Measurement element,
						// and a missing attribute throws on Value. The stored velocity is divided
						// by 1000, so 5920 becomes 5.92.
						var meas = gateDiagram.Root.Descendants("Measurement").Single();
						materialVelocity = float.Parse(meas.Attribute("materialvelocity").Value) / 1000f;
						sampleRate = float.Parse(meas.Attribute("samplerate").Value);
					}
					else
					{
						gateMeasurementInfo = null;

						gates = LoadLegacyGates(ascanDataHeader, view, scan, out materialVelocity, out sampleRate);
					}
				}
			}

			return gates;
		}

		private static List<GateInfo> LoadLegacyGates(AScanDataHeader ascanDataHeader, View view, Scan scan, out float materialVelocity, out float sampleRate)
		{
			var gates = new List<GateInfo>();
			materialVelocity = 0;
			sampleRate = 0;

			foreach (var gate in ascanDataHeader.Gates)
			{
				GateInfo gateInfo = GateInfo.FromAScanGateInfo(gate, gates);

				gateInfo.GateResult = new GateResult()
				{
					CalculatedLevel = (int)gate.CalculatedGateStartY,
					CalculatedStart = (int)gate.CalculatedGateStartX
				};

				// Peak-style types put the trigger point's X into PeakPosition, and flank-style
				// types put it into FlankPosition. The unused position is set to -1, and a missing
				// trigger point gives 0. IFMeasure uses the calculated gate start, and any other
				// type keeps GateResult's defaults.
				switch (gate.Type)
				{
					case AScanGateType.Peak:
					case AScanGateType.RFPeak:
					case AScanGateType.HalfWave:
					case AScanGateType.Crest:
					case AScanGateType.Responses:
						gateInfo.GateResult.FlankPosition = -1;
						gateInfo.GateResult.PeakPosition = gate.TriggerPoint == null ? 0 : (int)gate.TriggerPoint.Value.X;
						break;

					case AScanGateType.Flank:
					case AScanGateType.RFZeroCrossing:
					case AScanGateType.Trough:
						gateInfo.GateResult.FlankPosition = gate.TriggerPoint == null ? 0 : (int)gate.TriggerPoint.Value.X;
						gateInfo.GateResult.PeakPosition = -1;
						break;

					case AScanGateType.IFMeasure:
						gateInfo.GateResult.FlankPosition = (int)gate.CalculatedGateStartX;
						gateInfo.GateResult.PeakPosition = -1;
						break;
				}

				gates.Add(gateInfo);

				// Both values are overwritten on every pass, so the last gate's velocity is
				// returned, and with no gates both stay 0. A zero MHz rate falls back to
				// converting the header's SampleRate.
				sampleRate = (float)ascanDataHeader.SampleRateMHz;

				if (sampleRate == 0)
				{
					sampleRate = (float)SampleRate.ToHz(ascanDataHeader.SampleRate);
				}

				materialVelocity = (float)gate.Velocity;
			}

			// On plate and calibration block devices the first gate, in header order, becomes the
			// reference gate.
			if (gates.Count > 0 && (scan.DeviceId == (int)ZENRITIX.Core.Globals.DeviceType.Plate || scan.DeviceId == (int)ZENRITIX.Core.Globals.DeviceType.CalibrationBlock))
			{
				gates[0].IsReferenceGate = true;
			}

			return gates;
		}

		public static OpenCLGateInfo[] ConvertToOpenCLGates(List<GateInfo> gates)
		{
			// The kernel receives the gates in TrackGateIndex order. GateIndex is rewritten on the
			// caller's GateInfo objects to match the sorted position, so track indices 5 and 2
			// become GateIndex 1 and 0.
			gates = gates.OrderBy(g => g.TrackGateIndex).ToList();

			int numGates = gates.Count;
			var openCLGates = new OpenCLGateInfo[numGates];

			for (int i = 0; i < numGates; i++)
			{
				gates[i].GateIndex = i;
				openCLGates[i] = gates[i].ToOpenCLGateInfo();
			}

			return openCLGates;
		}

		public static void CalculateGates(List<GateInfo> gates, ref byte[] ascanData)
		{
			var gateService = ServiceManager.GetService<IAScanViewerService>();
			var openCLGates = ConvertToOpenCLGates(gates);
			float[] gateResults = null;

			gateResults = gateService.OpenCLGateCalculator.CalculateGatesKernel_CPU(openCLGates, openCLGates.Length, ref ascanData);

			if (gateResults != null)
			{
				int index = 0;

				// This uses the same TrackGateIndex order as the conversion, because result slot
				// index belongs to the gate at that sorted position. A null result leaves the
				// existing GateResults untouched.
				foreach (GateInfo gateInfo in gates.OrderBy(g => g.TrackGateIndex))
				{
					gateInfo.GateResult = GateResult.FromRawData(gateResults, index);
					index++;
				}
			}
		}
	}
}
