/*
 * Computes statistics for each rectangle over one named 2D array in the shared filter data
 * dictionary. For each rectangle it finds the extreme values and where they sit, the mean, the
 * population variance, the span, and a scaled distance between the maximum and the minimum.
 * GetBlobStatistics works on raw values. GetBlobStatistics_Calibrated first maps every value to a
 * fraction through CalculatePercentage, using the calibration peaks given to the constructor. Both
 * methods read the source as [row, column + BatchOffset], and both fold the blobs into an overall
 * max, min and mean of means. The static spacing factors are shared by all instances and only
 * scale the distance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;

namespace MilaBex.SignalProcessing
{
    /// <summary>
    /// Calulates statistics of blob, used primarily in MND filters
    /// </summary>
    public class BlobStatistics
    {
        /// <summary>
        /// Scales the column difference in pkToPkDistance; it is static, so changing it affects
        /// every instance and both statistics methods.
        /// </summary>
        public static double SensorSpacing = 1.00;
        /// <summary>
        /// Scales the row difference in pkToPkDistance.
        /// </summary>
        public static double EncoderInc = 2.00;
        
        /// <summary>
        /// Contains blob statistic information
        /// </summary>
        public struct StatisticsOfBlobs
        {
            /// <summary>
            /// One entry per rectangle, in the same order as the rects array passed in.
            /// </summary>
            public BlobStatistic[] Blob;
            /// <summary>
            /// After the loop this holds the mean of the per-blob means, not a total.
            /// </summary>
            public double SumOfAll;
            public double MaxOfAll;
            public double MinOfAll;
        }

        public struct BlobStatistic
        {
            /// <summary>
            /// X is the rectangle X plus the column offset inside it, without BatchOffset added; Y
            /// is the source row.
            /// </summary>
            public Statistic Max; //Location of pick peak, often useful in it's own right. 
            public Statistic Min;
            public double X;
            public double Y;
            public double Height;
            public double Width;
            public double Variance;
            public double DataSpan;
            public double Mean;
            /// <summary>
            /// Divided by the rectangle area once the scan ends, so it ends up equal to Mean.
            /// </summary>
            public double Sum;
            public double SumOfAll;
            public double MaxOfAll;
            public double MinOfAll;
            public double pkToPkDistance;
        }

        public struct Statistic
        {
            /// <summary>
            /// In GetBlobStatistics this is the raw value; in the calibrated variant it is the
            /// calibrated fraction, and only that variant fills Raw.
            /// </summary>
            public double Val;
            public double Raw;
            public double X;
            public double Y;
        }

        /// <summary>
        /// May be null; only GetBlobStatistics_Calibrated and CalculatePercentage read it, and the
        /// calibrated method checks for null before use.
        /// </summary>
        FileFormats.FMTank.ConfigDetails _calibrationPeaks;

        public BlobStatistics(FileFormats.FMTank.ConfigDetails Calibration_Peaks)
        {
            _calibrationPeaks = Calibration_Peaks;
        }

        public StatisticsOfBlobs GetBlobStatistics(ref Rectangle[] rects, ref Dictionary<string, double[,]> previousData, string _inputNameData, int BatchOffset)
        {
            // Overall max and min start at -128 and 128, so a blob extreme replaces them only once
            // it passes those seeds.
            StatisticsOfBlobs bls = new StatisticsOfBlobs
            {
                Blob = new BlobStatistic[rects.Length],
                SumOfAll = 0,
                MaxOfAll = -128,
                MinOfAll = 128
            };
            for (int i = 0; i < rects.Length; i++)
            {
                bls.Blob[i].Width = rects[i].Width;
                bls.Blob[i].Height = rects[i].Height;
                // blobData is indexed [column, row], transposed from the source, which is read as
                // [Y + v, BatchOffset + X + w].
                double[,] blobData = new double[rects[i].Width, rects[i].Height];
                bls.Blob[i].Max.Val = -128;
                bls.Blob[i].Min.Val = 128;
                bls.Blob[i].Sum = 0;
                bls.Blob[i].X = rects[i].X;
                bls.Blob[i].Y = rects[i].Y;
                for (int w = 0; w < rects[i].Width; w++)
                {
                    for (int v = 0; v < rects[i].Height; v++)
                    {
                        blobData[w, v] = previousData[_inputNameData][rects[i].Y + v, BatchOffset + rects[i].X + w];
                        if (blobData[w, v] > bls.Blob[i].Max.Val)
                        {
                            bls.Blob[i].Max.Val = blobData[w, v];
                            bls.Blob[i].Max.X = rects[i].X + w;
                            bls.Blob[i].Max.Y = rects[i].Y + v;
                        }
                        if (blobData[w, v] < bls.Blob[i].Min.Val)
                        {
                            bls.Blob[i].Min.Val = blobData[w, v];
                            bls.Blob[i].Min.X = rects[i].X + w;
                            bls.Blob[i].Min.Y = rects[i].Y + v;
                        }
                        bls.Blob[i].Sum += blobData[w, v];

                    }
                }
                // Dividing by the area turns Sum into the mean; a rectangle with zero width or
                // height gives 0/0, which is NaN for a double.
                bls.Blob[i].Sum /= (rects[i].Width * rects[i].Height);
                

                bls.SumOfAll += bls.Blob[i].Sum;
                if (bls.Blob[i].Max.Val > bls.MaxOfAll)
                {
                    bls.MaxOfAll = bls.Blob[i].Max.Val;
                }
                if (bls.Blob[i].Min.Val < bls.MinOfAll)
                {
                    bls.MinOfAll = bls.Blob[i].Min.Val;
                }

                // Adds absolute values instead of subtracting, so max 50 and min 10 give 60, while
                // max 50 and min -20 give 70.
                bls.Blob[i].DataSpan = Math.Abs(bls.Blob[i].Max.Val) + Math.Abs(bls.Blob[i].Min.Val);
                bls.Blob[i].Mean = bls.Blob[i].Sum;
                bls.Blob[i].Variance = 0;
                for (int x = 0; x < rects[i].Width; x++)
                {
                    for (int y = 0; y < rects[i].Height; y++)
                    {
                        bls.Blob[i].Variance += Math.Pow(blobData[x, y] - bls.Blob[i].Mean, 2);
                    }
                }

                // Divides by N, giving the population variance. The distance computed next scales
                // the column gap by SensorSpacing and the row gap by EncoderInc: with max at
                // (3,10) and min at (1,4) it is sqrt((2*1)^2 + (6*2)^2) ≈ 12.17.
                bls.Blob[i].Variance /= (rects[i].Width * rects[i].Height);

                //Calculate pk to pk distance.
                bls.Blob[i].pkToPkDistance = Math.Sqrt(
                      Math.Pow(Math.Abs(bls.Blob[i].Max.X - bls.Blob[i].Min.X) * SensorSpacing, 2) + 
                      Math.Pow(Math.Abs(bls.Blob[i].Max.Y - bls.Blob[i].Min.Y) * EncoderInc, 2));

                //x2 - x1 squared + y2-y1 squared
            }
            // An empty rects array divides 0 by 0 here, giving NaN.
            bls.SumOfAll /= rects.Length;
            return bls;
        }

        public StatisticsOfBlobs GetBlobStatistics_Calibrated(ref Rectangle[] rects, ref Dictionary<string, double[,]> previousData, string _inputNameData, int BatchOffset, int BatchIndex)
        {
            // Without calibration it returns a default struct whose Blob array is null, so callers
            // must check before indexing it.
            if (_calibrationPeaks == null)
                return new StatisticsOfBlobs();

            StatisticsOfBlobs bls = new StatisticsOfBlobs
            {
                Blob = new BlobStatistic[rects.Length],
                SumOfAll = 0,
                MaxOfAll = -128,
                MinOfAll = 128
            };
            for (int i = 0; i < rects.Length; i++)
            {
                bls.Blob[i].Width = rects[i].Width;
                bls.Blob[i].Height = rects[i].Height;
                double[,] blobData = new double[rects[i].Width, rects[i].Height];
                bls.Blob[i].Max.Val = -128;
                bls.Blob[i].Min.Val = 128;
                bls.Blob[i].Sum = 0;
                bls.Blob[i].X = rects[i].X;
                bls.Blob[i].Y = rects[i].Y;
                for (int w = 0; w < rects[i].Width; w++)
                {
                    for (int v = 0; v < rects[i].Height; v++)
                    {
                        // Each source value is converted with the top peaks (bot is false) of
                        // calibration set BatchIndex. Max and min are tracked on the converted
                        // values, while Raw keeps the untouched reading at that position.
                        blobData[w, v] = CalculatePercentage(previousData[_inputNameData][rects[i].Y + v, BatchOffset + rects[i].X + w], BatchIndex, false);
                        if (blobData[w, v] > bls.Blob[i].Max.Val)
                        {
                            bls.Blob[i].Max.Val = blobData[w, v];
                            bls.Blob[i].Max.Raw = previousData[_inputNameData][rects[i].Y + v, BatchOffset + rects[i].X + w];
                            bls.Blob[i].Max.X = rects[i].X + w;
                            bls.Blob[i].Max.Y = rects[i].Y + v;
                        }
                        if (blobData[w, v] < bls.Blob[i].Min.Val)
                        {
                            bls.Blob[i].Min.Val = blobData[w, v];
                            bls.Blob[i].Min.Raw = previousData[_inputNameData][rects[i].Y + v, BatchOffset + rects[i].X + w];
                            bls.Blob[i].Min.X = rects[i].X + w;
                            bls.Blob[i].Min.Y = rects[i].Y + v;
                        }
                        bls.Blob[i].Sum += blobData[w, v];

                    }
                }
                bls.Blob[i].Sum /= (rects[i].Width * rects[i].Height);


                bls.SumOfAll += bls.Blob[i].Sum;
                if (bls.Blob[i].Max.Val > bls.MaxOfAll)
                {
                    bls.MaxOfAll = bls.Blob[i].Max.Val;
                }
                if (bls.Blob[i].Min.Val < bls.MinOfAll)
                {
                    bls.MinOfAll = bls.Blob[i].Min.Val;
                }

                bls.Blob[i].DataSpan = Math.Abs(bls.Blob[i].Max.Val) + Math.Abs(bls.Blob[i].Min.Val);
                bls.Blob[i].Mean = bls.Blob[i].Sum;
                bls.Blob[i].Variance = 0;
                for (int x = 0; x < rects[i].Width; x++)
                {
                    for (int y = 0; y < rects[i].Height; y++)
                    {
                        bls.Blob[i].Variance += Math.Pow(blobData[x, y] - bls.Blob[i].Mean, 2);
                    }
                }

                bls.Blob[i].Variance /= (rects[i].Width * rects[i].Height);

                //Calculate pk to pk distance.
                bls.Blob[i].pkToPkDistance = Math.Sqrt(
                      Math.Pow(Math.Abs(bls.Blob[i].Max.X - bls.Blob[i].Min.X) * SensorSpacing, 2) + 
                      Math.Pow(Math.Abs(bls.Blob[i].Max.Y - bls.Blob[i].Min.Y) * EncoderInc, 2));

                //x2 - x1 squared + y2-y1 squared
            }
            bls.SumOfAll /= rects.Length;
            return bls;
        }

        /// <summary>
        /// Maps a reading into one of five bands bounded by the four calibration peaks. Each band
        /// covers 0.2 of the output, starting at 0, 0.2, 0.4, 0.6 or 0.8, and the reading is placed
        /// linearly inside its band.
        /// </summary>
        private double CalculatePercentage(double source, int set, bool bot)
        {
            // Very Wrong for MFL 1800 - 2100 and MFL 2100 - 2400. 
            float newVal = 0, old_lower = 0, old_upper = 0;
            double percentAdd = 0;
            double val = _calibrationPeaks.GetReading(set, source);
            // Top peaks sit at PeaksList[set][0..3] and bottom peaks at [4..7]; the branch tests
            // below assume each group of four is ascending.
            int topindex = (bot) ? 4 : 0;
            if (source < _calibrationPeaks.PeaksList[set][topindex])
            {
                old_lower = 0;
                old_upper = _calibrationPeaks.PeaksList[set][topindex]; //1500
            }
            else if (source >= _calibrationPeaks.PeaksList[set][topindex] && source < _calibrationPeaks.PeaksList[set][1 + topindex])
            {
                old_lower = _calibrationPeaks.PeaksList[set][topindex]; //1500
                old_upper = _calibrationPeaks.PeaksList[set][1 + topindex]; //1800
                percentAdd = 0.2f;
            }
            else if (source >= _calibrationPeaks.PeaksList[set][1 + topindex] && source < _calibrationPeaks.PeaksList[set][2 + topindex])
            {
                old_lower = _calibrationPeaks.PeaksList[set][1 + topindex]; //1800
                old_upper = _calibrationPeaks.PeaksList[set][2 + topindex]; //2100
                percentAdd = 0.4f;
            }
            else if (source >= _calibrationPeaks.PeaksList[set][2 + topindex] && source < _calibrationPeaks.PeaksList[set][3 + topindex])
            {
                old_lower = _calibrationPeaks.PeaksList[set][2 + topindex]; //2100
                old_upper = _calibrationPeaks.PeaksList[set][3 + topindex]; //2400
                percentAdd = 0.6f;
            }
            else if (source >= _calibrationPeaks.PeaksList[set][3 + topindex])
            {
                // Above the last peak the band width repeats the previous gap, so peaks 2100 and
                // 2400 give a band of 2400 to 2700.
                old_lower = _calibrationPeaks.PeaksList[set][3 + topindex]; //2400
                old_upper = _calibrationPeaks.PeaksList[set][3 + topindex]
                    + (_calibrationPeaks.PeaksList[set][3 + topindex]
                    - _calibrationPeaks.PeaksList[set][2 + topindex]);
                percentAdd = 0.8f;
            }
            // Example with peaks 1500, 1800, 2100, 2400 and source 1950: (1950 - 1800) / 300 =
            // 0.5, then 0.2 * 0.5 + 0.4 = 0.5. A source of 3000 gives 600 / 300 = 2.0, then 1.2,
            // so results can exceed 1.
            newVal = (float)(((source - old_lower) / (old_upper - old_lower)));
            newVal = (float)(((0.2f * newVal) + percentAdd));

            // The bounds are 0 and 100, while interpolated values lie near 0 to 1, so the upper
            // bound only acts far above the top peak.
            if (newVal > 100)
                newVal = 100;

            if (newVal < 0)
                newVal = 0;

            // The interpolated value is returned only when it exactly equals the reading from
            // GetReading; otherwise that reading divided by 100 is returned instead.
            if (val != newVal)
            {
                //Debug
                Console.WriteLine();
                return val / 100;
            }
            else
                return newVal;
        }
    }
}
