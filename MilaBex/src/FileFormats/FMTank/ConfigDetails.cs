/*
 * Holds a calibration reference, a file name and a list of peak arrays, and maps raw values onto a
 * 0–100 scale by piecewise linear interpolation between one array's peaks. GetLookup builds a
 * whole 256-entry byte table from one half of an eight-value peak array, while GetReading converts
 * one value against the first four peaks. Both catch every exception: GetLookup then returns the
 * table as filled so far (all zeros if it failed at once), and GetReading returns 0.
 */
using System;
using System.Collections.Generic;


namespace MilaBex.FileFormats.FMTank
{
    [Serializable()]
    public class ConfigDetails
    {
        public int CalReference;
        public string CalFilename;
        public List<int[]> PeaksList;

        public ConfigDetails( int calReference, string calFilename, List<int[]> peaksList)
        {
            CalReference = calReference;
            CalFilename = calFilename;
            PeaksList = peaksList;

            return;
        }

        public ConfigDetails()
        {
            return;
        }

        /// <summary>
        /// Top reads peaks 0–3, otherwise 4–7; each peak closes a 20-unit segment and j advances at
        /// most once per i. Example with peaks {50,100,150,200}: i=25 gives 10, i=75 gives
        /// 20*(25/50+1)=30, and past the last peak j stays 3, so i=250 gives 20*(100/50+3)=100,
        /// with anything higher clamped to 100.
        /// </summary>
        public byte[] GetLookup(int index, bool top)
        {
            byte[] lookup = new byte[256];

            try
            {
                int[] peaks = PeaksList[index];

                int offset = top ? 0 : 4;
                int prev = 0;
                int j = 0;
                for (int i = 0; i < lookup.Length; i++)
                {
                    if ((i >= peaks[j + offset]) && (j < 3))
                    {
                        prev = peaks[j + offset];
                        j++;
                    }

                    double tmp = (double)20 * ((double)(i - prev) / (double)(peaks[j + offset] - prev) + j);

                    lookup[i] = (byte)Math.Min(Math.Max((double)0, Math.Round(tmp)), (double)100);

                }
            }
            catch (Exception) { }
            return lookup;
        }

        /// <summary>
        /// Uses only the first four peaks, and the final segment runs from peaks[3] up to 255,
        /// mapping 80 to 100. The result is not clamped: with peaks {50,100,150,200}, a value of
        /// 230 gives 20*(30/55+4)≈90.9, and values above 255 exceed 100.
        /// </summary>
        public double GetReading( int index, double value )
        {
            try
            {
                int[] peaks = PeaksList[index];

                int prev = 0;

                for (int i = 0; i < 4; i++)
                {
                    if (value < peaks[i])
                    {
                        return (double)20 * ((value - prev) / (peaks[i] - prev) + (double)i);
                    }

                    prev = peaks[i];
                }
                return (double)20 * ((value - prev) / ((double)255 - prev) + (double)4);
            }
            catch (Exception)
            {
                return 0;
            }
        }



    }
}
