/*
 * Describes one A-scan: which inspection and optional device it belongs to, where its data sits
 * and how large it is, its sampling rate, data offset and measurement unit, and an optional list
 * of gates.
 */
using Milabex.Core;
using Milabex.IO.AScan;
using System.Collections.Generic;
using System.Windows;

namespace Milabex.DSP.UT
{
    public class AScanInfo
    {
        public string AScanId { get; set; }

        public int InspectionId { get; set; }
        public int? DeviceId { get; set; }

        public Point DataPosition { get; set; }
        public int DataWidth { get; set; }
        public int DataHeight { get; set; }
        public double SamplingRateHz { get; set; }
        public int DataOffset { get; set; }
        public MeasurementUnit MeasurementUnit { get; set; }


        public List<AScanGateInfo> Gates { get; set; }

        public AScanInfo()
        { }

        /// <summary>
        /// The sampling rate is taken as a whole number of hertz and widened to double; Gates
        /// starts null, so callers must assign a list before adding gates.
        /// </summary>
        public AScanInfo(int? deviceId, int inspectionId, string ascanId, Point dataPosition, int dataWidth, int dataHeight, int samplingRateHz, int dataOffset, MeasurementUnit measurementUnit)
        {
            AScanId = ascanId;
            InspectionId = inspectionId;
            DeviceId = deviceId;
            DataPosition = dataPosition;
            DataWidth = dataWidth;
            DataHeight = dataHeight;
            SamplingRateHz = samplingRateHz;
            DataOffset = dataOffset;
            Gates = null;
            MeasurementUnit = measurementUnit;
        }

    }
}
