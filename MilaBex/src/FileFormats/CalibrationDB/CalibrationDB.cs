/*
 * Keeps a list of calibration traces keyed by plate thickness and coating and saves or loads the
 * whole list as JSON. Two traces count as the same setting when both values differ by less than
 * FUZZYNESS, which drives replacement in Add and lookup in FindTrace. FindTrace and
 * Add(MFLScannerCalibration) convert in opposite directions using one layout: slot 2 of the top
 * and bottom graph lists holds the traces, and slot 3 of the top list holds the stars.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using MilaBex.Devices.MFL;


namespace MilaBex.FileFormats.CalibrationDB
{
    public class CalibrationDB : IDisposable
    {
        JsonSerializer serializer = new JsonSerializer();
        /// <summary>
        /// The difference must be strictly below this, so 2.00 and 2.04 match but 2.00 and 2.10 do
        /// not.
        /// </summary>
        const double FUZZYNESS = 0.05;

        List<CalibrationTrace> calTraces = new List<CalibrationTrace>();

        public void Dispose()
        {}

        /// <summary>
        /// Errors while reading are swallowed and the current list is left as it was; a file
        /// holding JSON null, or nothing, empties the list.
        /// </summary>
        public void Load(string path)
        {
            try
            {
                using (var sr = new StreamReader(path))
                using (var reader = new JsonTextReader(sr))
                {
                    // Replaces the whole list rather than merging into it.
                    calTraces = serializer.Deserialize<List<CalibrationTrace>>(reader) ?? new List<CalibrationTrace>();
                }
            }
            catch{}
        }

        /// <summary>
        /// Overwrites the file with the full list; unlike Load, errors reach the caller.
        /// </summary>
        public void Save(string path)
        {
            JsonSerializer serializer = new JsonSerializer();

            using (StreamWriter sw = new StreamWriter(path))
            using (JsonWriter writer = new JsonTextWriter(sw))
            {
                serializer.Serialize(writer, calTraces);
            }
        }

        /// <summary>
        /// Returns the first match in list order, or null. The arrays are shared with the stored
        /// trace, not copied, and the unused slots are filled with empty arrays.
        /// </summary>
        public MFLScannerCalibration FindTrace(double plateThickness, double coating)
        {
            CalibrationTrace trace = calTraces.FirstOrDefault(p => Math.Abs(p.Thickness - plateThickness) < FUZZYNESS && Math.Abs(p.Coating - coating) < FUZZYNESS);
            if (trace == null)
                return null;

            MFLScannerCalibration cal = new MFLScannerCalibration();
            cal.Coating = trace.Coating;
            cal.Thickness = trace.Thickness;
            cal.CalibrationPeaksList = trace.CalibrationPeaksList;

            cal.Name = "Example";
            cal.GraphValuesTop = new List<int[]>();

            // add blank position one and 2 
            cal.GraphValuesTop.Add(new int[0]);
            cal.GraphValuesTop.Add(new int[0]);

            // pos 3 - the trace
            cal.GraphValuesTop.Add(trace.Top);

            // pos 4 - Stars
            cal.GraphValuesTop.Add(trace.Stars);

            cal.GraphValuesBottom = new List<int[]>();
            cal.GraphValuesBottom.Add(new int[0]);
            cal.GraphValuesBottom.Add(new int[0]);
            cal.GraphValuesBottom.Add(trace.Bottom);
            cal.GraphValuesBottom.Add(new int[0]);
            return cal;
        }

        public void Add(CalibrationTrace trace)
        {
            // remove any old configs
            calTraces.RemoveAll(p => Math.Abs(p.Thickness - trace.Thickness) < FUZZYNESS && Math.Abs(p.Coating - trace.Coating) < FUZZYNESS);
            // insert
            calTraces.Add(trace);
        }

        /// <summary>
        /// Needs at least four top graph entries and three bottom ones, since shorter lists make
        /// the indexer throw; Generated takes the local time.
        /// </summary>
        public void Add(MFLScannerCalibration cal)
        {
            CalibrationTrace trace = new CalibrationTrace();
            trace.Coating = cal.Coating;
            trace.Thickness = cal.Thickness;
            trace.CalibrationPeaksList = cal.CalibrationPeaksList;
            trace.Top = cal.GraphValuesTop[2];
            trace.Bottom = cal.GraphValuesBottom[2];            
            trace.Stars = cal.GraphValuesTop[3];
            trace.Generated = DateTime.Now;
            Add(trace);
        }
    }

    [Serializable]
    public class CalibrationTrace
    {
        public double Thickness { get; set; }
        public double Coating { get; set; }

        public DateTime Generated { get; set; }

        public MFLCalibrationPeaks[] CalibrationPeaksList { get; set; }

        public int[] Top { get; set; }
        public int[] Bottom { get; set; }

        public int[] Stars { get; set; }


    }
}
