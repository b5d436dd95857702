/*
 * Unpacks one gate's results from a flat float array in which each gate occupies seven consecutive
 * values. FromRawData reads fixed offsets within that record.
 */
namespace ZENRITIX.CoreModules.Controls.GateEditor
{
    /// <summary>
    /// This class contains the result from a single gate
    /// </summary>
    public class GateResult
    {
        /// <summary>
        /// The calculated start of the gate
        /// </summary>
        public int CalculatedStart { get; set; }

        /// <summary>
        /// The calculated level of the gate
        /// </summary>
        public int CalculatedLevel { get; set; }

        /// <summary>
        /// The maximum total amplitude within the gate
        /// </summary>
        public double MaxAmplitude { get; set; }

        /// <summary>
        /// The amplitude peak within the gate
        /// </summary>
        public double PeakAmplitude { get; set; }

        /// <summary>
        /// The position of the peak within the gate
        /// </summary>
        public int PeakPosition { get; set; }

        /// <summary>
        /// The position of the flank within the gate
        /// </summary>
        public int FlankPosition { get; set; }

        #region ---===| factory methods |===---

        /// <summary>
        /// Creates a new GateResult instance from a chunk of raw data
        /// </summary>
        /// <param name="rawData">The chunk of raw data containing gate results</param>
        /// <param name="gateIndex">the index of the gate within the raw data chunk</param>
        /// <returns>a new instance of GateResult with the result data</returns>
        public static GateResult FromRawData(float[] rawData, int gateIndex)
        {
            // Example: gate 2 starts at 14, so start is read from 14, flank from 15, peak position
            // from 16, peak amplitude from 17, max amplitude from 18 and level from 19, while 20
            // is not read. The array needs at least gateIndex × 7 + 6 entries, and the int casts
            // drop any fraction toward zero.
            int index = gateIndex * 7;

            return new GateResult
            {
                CalculatedStart = (int)rawData[index],
                CalculatedLevel = (int)rawData[index + 5],
                MaxAmplitude = rawData[index + 4],
                PeakAmplitude = rawData[index + 3],
                PeakPosition = (int)rawData[index + 2],
                FlankPosition = (int)rawData[index + 1],
            };
        }

        #endregion
    }
}
