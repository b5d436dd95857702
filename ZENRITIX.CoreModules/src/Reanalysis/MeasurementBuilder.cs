/*
 * Turns a stored A-scan header and a view layer into a GateMeasurementInfo whose
 * GateMeasurementDiagram is built from the header's gates. CreateMeasurementForView picks a path
 * from the scan's device id. For Minoza, gates that share a name collapse to the first of each.
 * Every other device looks up one gate by the layer's gate name, plus the gate it measures from.
 * Both paths convert gates through BuildGates, which adjusts tracking and reference flags per
 * device, and read the sample rate from GetSampleRate.
 */
using ZENRITIX.CoreModules.Controls.GateEditor;
using ZENRITIX.Data.EF;
using Milabex.Core;
using Milabex.Graphics;
using Milabex.IO.AScan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace ZENRITIX.CoreModules.Reanalysis
{
    public static class MeasurementBuilder
    {
        private const int DEFAULT_MATERIAL_VELOCITY = 5960; // material velocity in m/s

        /// <summary>
        /// Only these device types return true; every other type falls to the default and returns
        /// false.
        /// </summary>
        public static bool CanConstructMeasurementForDevice(DeviceType deviceType)
        {
            switch (deviceType)
            {
                case DeviceType.USLibrary:
                case DeviceType.USLibraryTouch:
                case DeviceType.ADH_422:
                case DeviceType.ADH_422_Dual:
                case DeviceType.ADH_422_Group:
                case DeviceType.Minoza:                    
                    return true;
                default:
                    break;
            }
            return false;
        }

        public static GateMeasurementInfo CreateMeasurementForView(AScanDataHeader ascanDataHeader, Scan scan, View view, ViewLayer viewLayer)
        {
            // Any id other than Minoza goes to the Milabex path, including types
            // CanConstructMeasurementForDevice rejects, and the id is cast back to DeviceType
            // there.
            if (scan.DeviceId == (int)DeviceType.Minoza)
            {
                return CreateMeasurementForMinozaView(ascanDataHeader, view, viewLayer);
            }
            else
            {
                return CreateMeasurementForMilabexView(ascanDataHeader, view, viewLayer, (DeviceType)scan.DeviceId.Value);
            }
        }

        private static GateMeasurementInfo CreateMeasurementForMilabexView(AScanDataHeader ascanDataHeader, View view, ViewLayer viewLayer, DeviceType deviceType)
        {
            // The first trimmed part of the layer's gate name is tried first, so "A - B" gives
            // "A". If no header gate has that name, the whole layer name is tried, and null is
            // returned when neither matches. SingleOrDefault throws if two header gates share the
            // searched name.
            string[] viewGateParts = viewLayer.GateName.Split('-').Select(gn => gn.Trim()).ToArray();
            string gateName = viewGateParts[0];

            AScanGateInfo gate = ascanDataHeader.Gates.SingleOrDefault(g => g.Name == gateName);
            if (gate == null)
            {
                gate = ascanDataHeader.Gates.SingleOrDefault(g => g.Name == viewLayer.GateName);
            }

            if (gate == null)
            {
                return null;
            }

            int gateIndex = ascanDataHeader.Gates.IndexOf(gate);

            AScanGateInfo gateToMeasureFrom = null;
            // A value of -1 means no source gate, so gateToMeasureFrom stays null.
            if (gate.IndexOfGateToMeasureFrom != -1)
            {
                gateToMeasureFrom = ascanDataHeader.Gates[gate.IndexOfGateToMeasureFrom];
            }

            // Gate velocity is scaled by 1000 to match the m/s of DEFAULT_MATERIAL_VELOCITY, so a
            // stored 5.96 becomes 5960.
            GateMeasurementInfo toolboxItem = new GateMeasurementInfo()
            {
                Name = view.Name,
                Color = ColorHelper.ConvertFromABGRString(gate.Color),
                MaterialVelocity = (float)(gate.Velocity * 1000),
                SampleRate = GetSampleRate(ascanDataHeader)
            };

            // All header gates are converted, not only the matched one, and passed with both
            // indexes to BuildMilabex.
            List<GateInfo> gateInfos = BuildGates(ascanDataHeader.Gates, deviceType);

            toolboxItem.GateMeasurementDiagram = new GateMeasurementDiagram();
            toolboxItem.GateMeasurementDiagram.BuildMilabex(toolboxItem, gateIndex, gate.IndexOfGateToMeasureFrom, gate, gateToMeasureFrom, gateInfos);
            return toolboxItem;
        }

        private static GateMeasurementInfo CreateMeasurementForMinozaView(AScanDataHeader ascanDataHeader, View view, ViewLayer viewLayer)
        {
            // Grouping keeps the first gate of each name in order of first appearance. The header
            // needs at least one gate, since gates[0] supplies the velocity.
            var gateGroups = ascanDataHeader.Gates.GroupBy(g => g.Name);
            List<AScanGateInfo> gates = new List<AScanGateInfo>();
            foreach (var group in gateGroups)
            {
                gates.Add(group.First());
            }

            GateMeasurementInfo toolboxItem = new GateMeasurementInfo()
            {
                Name = view.Name,
                Color = GetRandomColor(),
                MaterialVelocity = (float)(gates[0].Velocity * 1000),
                SampleRate = GetSampleRate(ascanDataHeader)
            };

            List<GateInfo> gateInfos = BuildGates(gates, DeviceType.Minoza);

            toolboxItem.GateMeasurementDiagram = new GateMeasurementDiagram();
            toolboxItem.GateMeasurementDiagram.BuildMinoza(toolboxItem, gateInfos);
            return toolboxItem;
        }

        /// <summary>
        /// Builds a blank measurement with the default velocity, a random color and a diagram
        /// holding only an OutputElement bound back to the new item. No sample rate is set.
        /// </summary>
        public static GateMeasurementInfo CreateNewMeasurementForView(View view)
        {
            GateMeasurementDiagram gateMeasurementDiagram = new GateMeasurementDiagram();

            GateMeasurementInfo toolboxItem = new GateMeasurementInfo()
            {
                GateMeasurementDiagram = gateMeasurementDiagram,
                MaterialVelocity = DEFAULT_MATERIAL_VELOCITY,
                Color = GetRandomColor(),
                Name = view.Name
            };

            gateMeasurementDiagram.Elements.Add(new OutputElement(toolboxItem));

            return toolboxItem;
        }

        private static float GetSampleRate(AScanDataHeader ascanDataHeader)
        {
            // A nonzero SampleRateMHz wins. Otherwise the SampleRate code halves the rate per
            // step: 0 gives 50, 1 gives 25, 2 gives 12.5 and 3 gives 6.25, and any other code
            // falls back to 50.
            if (ascanDataHeader.SampleRateMHz != 0)
            {
                return (float)ascanDataHeader.SampleRateMHz;
            }

            switch (ascanDataHeader.SampleRate)
            {
                case 0:
                    return 50;
                case 1:
                    return 25;
                case 2:
                    return 12.5f;
                case 3:
                    return 6.25f;
                default : 
                    return 50;
            }
        }

        private static readonly Color[] ElementColors =
        {
            Colors.Aqua,
            Colors.Beige,
            Colors.Bisque,        
            Colors.ForestGreen,
            Colors.Gold,  
            Colors.GreenYellow,   
            Colors.Honeydew,   
            Colors.Lavender,         
            Colors.LemonChiffon,    
            Colors.LightGreen,    
            Colors.LightSkyBlue,    
            Colors.LightSlateGray,    
            Colors.MistyRose,
            Colors.OliveDrab
        };

        private static Color GetRandomColor()
        {
            // Each call makes its own Random and picks an index from 0 to 13, so measurements can
            // repeat colors.
            Random rand = new Random();
            
            int idx = rand.Next(ElementColors.Length);

            return ElementColors[idx];
        }

        private static List<GateInfo> BuildGates(List<AScanGateInfo> gates, DeviceType deviceType)
        {
            List<GateInfo> gateInfos = new List<GateInfo>();

            foreach (var gate in gates)
            {
                // gateInfos is passed while still filling, so each conversion sees only the gates
                // converted before it.
                var gateInfo = GateInfo.FromAScanGateInfo(gate, gateInfos);

                if (deviceType == DeviceType.Minoza)
                {
                    // Minoza gates drop all tracking: no track gate, and offset and value are
                    // zero.
                    gateInfo.TrackGate = null;
                    gateInfo.TrackOffset = 0;
                    gateInfo.TrackValue = 0;
                }
                else if (deviceType == DeviceType.USLibrary || deviceType == DeviceType.USLibraryTouch)
                {
                    // Only the gate at list position 0 becomes the reference gate for the two
                    // USLibrary types. ADH_422 variants get neither adjustment.
                    if (gates.IndexOf(gate) == 0)
                    {
                        gateInfo.IsReferenceGate = true;
                    }
                }

                gateInfos.Add(gateInfo);
            }

            return gateInfos;
        }
    }
}
