/*
 * Shifts each row of selected 64-column batches of a named 2D signal array toward zero and adds a
 * fixed zero offset, storing the result under an output key. Without calibration peaks, or with
 * fewer than 8 entries in the third peak list, only the offset is added. Otherwise each row's
 * first 64 samples in a batch are smoothed and measured for signed average and smallest and
 * largest magnitude. Rows whose average exceeds a threshold taken from the peaks are then shifted
 * by a rule set by the coating type. SetCalibrationPeaks supplies the peaks that enable this
 * second path.
 */
using System;
using System.Collections.Generic;
using MilaBex.FileFormats.FMTank;
using System.Linq;

namespace MilaBex.SignalProcessing
{
    public class DCFilter : IFilter, INeedsCalibrationFilter
    {
        private ConfigDetails _calibrationPeaks;
        private TopBottomSetting TBSettings;
        private FilterType _FilterToUse;
        private Direction _MaxDirection;

        public enum Direction
        {
            LeftRight,
            UpDown
        }

        public enum FilterType
        {
            No_Coating,
            Thin_Coating,
            Thick_Coating
        }

        private string _source;
        private string _output;
        /// <summary>
        /// When true, the source key is removed after filtering, and with calibration peaks the
        /// source array is smoothed in place rather than on a copy.
        /// </summary>
        private bool _consuming;
        /// <summary>
        /// Bit mask of batches to process: bit b set means batch b is filtered, so 5 (binary 101)
        /// selects batches 0 and 2.
        /// </summary>
        private int _workOnBatches;

        private double _ZeroOffset;
        private double _DCThreshold_Perc;
        private double _SDThreshold_Perc;
        private double _DCThreshold;
        private double _SDThreshold;

        private int _windowLength;

        /// <summary>
        /// Scratch arrays held only during ApplyFilter and set back to null before it returns.
        /// </summary>
        private double[,] dataIn;
        private double[,] dataOut;

        /// <summary>
        /// batches here is the bit mask kept in _workOnBatches, not the batch count ApplyFilter
        /// receives. DCThreshold_Percent is later multiplied directly by a width, so 0.1 means a
        /// tenth of it.
        /// </summary>
        public DCFilter(string sourceData, string outputData, int batches, Direction MaxDirection,
            bool consuming, double ZeroOffset,
            double DCThreshold_Percent, FilterType FilterToUse)
        {
            _source = sourceData;
            _output = outputData;
            _workOnBatches = batches;
            _consuming = consuming;
            _MaxDirection = MaxDirection;
            _ZeroOffset = ZeroOffset;
            _DCThreshold_Perc = DCThreshold_Percent;
            _FilterToUse = FilterToUse;

            _windowLength = 3;
        }

        public void ApplyFilter(ref Dictionary<string, double[,]> previousData, int batches)
        {
            // A missing source returns without adding the output key, so a later step reading that
            // key will not find it.
            if (!previousData.ContainsKey(_source))
                return;

            int j = 0;
            int i = 1;

            dataIn = previousData[_source];
            // dataOut starts all zero, and only the first 64 columns of each selected batch are
            // written. Unselected batches and any columns past 64 within a batch stay 0 in the
            // output.
            dataOut = new double[dataIn.GetLength(0), dataIn.GetLength(1)];
            // Each batch spans width / batches columns by integer division; with 256 columns and 2
            // batches, batch 1 starts at column 128.
            int batchSize = dataIn.GetLength(1) / batches;

            int batchOffset;

            // Without peaks only the offset is added; dataIn is only read here, so no copy is
            // taken.
            if (_calibrationPeaks == null)
            {
                for (int batch = 0; batch < batches; batch++)
                {
                    batchOffset = batch * batchSize;
                    // In C# a shift on an int uses only the low five bits of its count, so batch
                    // 32 would test bit 0 again.
                    if ((_workOnBatches & (1 << batch)) != 0)
                    {
                        for (j = 0; j < dataIn.GetLength(0); j++)
                        {
                            for (int k = 0; k < 64; k++)
                            {
                                dataOut[j, k + batchOffset] = dataIn[j, k + batchOffset] + _ZeroOffset;
                            }
                        }
                    }
                }
                if (_consuming)
                    previousData.Remove(_source);
                previousData.Add(_output, dataOut);

                dataIn = null;
                dataOut = null;
                GC.Collect(); //Attempt to clear out memory
                return;
            }

            // Indices 3 and 7 of PeaksList[2] are read below, so a list with fewer than 8 entries
            // also falls back to adding the offset alone.
            if (_calibrationPeaks.PeaksList[2].Length < 8)
            {
                for (int batch = 0; batch < batches; batch++)
                {
                    batchOffset = batch * batchSize;
                    if ((_workOnBatches & (1 << batch)) != 0)
                    {
                        for (j = 0; j < dataIn.GetLength(0); j++)
                        {
                            for (int k = 0; k < 64; k++)
                            {
                                dataOut[j, k + batchOffset] = dataIn[j, k + batchOffset] + _ZeroOffset;
                            }
                        }
                    }
                }
                if (_consuming)
                    previousData.Remove(_source);
                previousData.Add(_output, dataOut);

                dataIn = null;
                dataOut = null;
                GC.Collect(); //Attempt to clear out memory
                return;
            }

            // The smoothing below writes into dataIn, so a non-consuming filter works on a copy
            // and leaves the source entry as it was.
            if (!_consuming)
                dataIn = (double[,])dataIn.Clone();
            double absDataValue;
            double sumVal = 0.0;
            double[] tempAvg = new double[dataIn.GetLength(0)];

            int height = dataIn.GetLength(0);
            double[] tempMax = new double[height];
            double[] tempMin = new double[height];

            // Threshold Width used to reliably average values. left end of waveform is affected by step change from zeroing filter.

            int threshWidth = (_calibrationPeaks.PeaksList[2][3] + _calibrationPeaks.PeaksList[2][7]) / 2;

            //Separate 15-Layer stripes
            for (int batchIndex = 0; batchIndex < batches; batchIndex++)
            {
                batchOffset = batchIndex * batchSize;
                if ((_workOnBatches & (1 << batchIndex)) != 0)
                {
                    //Apply DC Filter
                    _DCThreshold = threshWidth * _DCThreshold_Perc;
                    // threshWidth is the integer mean of entries 3 and 7 of PeaksList[2]: 40 and
                    // 51 give 45, and with DCThreshold_Percent 0.1 the DC threshold becomes 4.5.
                    _SDThreshold = threshWidth * _SDThreshold_Perc;
                    bool filterNow;

                    //Find average
                    for (j = 0; j < dataIn.GetLength(0); j++)
                    {
                        sumVal = 0.0;
                        // When _MaxDirection is UpDown rows are neither smoothed nor measured.
                        // tempAvg, tempMax and tempMin then keep their zeros or an earlier batch's
                        // values, and a zero average passes no non-negative threshold below.
                        if (_MaxDirection != Direction.UpDown)
                        {
                            tempMax[j] = 0.0;                        // init right
                            // Any magnitude below 255 replaces this start value; if every
                            // magnitude in the span is 255 or more, tempMin stays 255.
                            tempMin[j] = 255.0;
                            // interpolate span
                            for (i = 1; i < 64; i++)
                                dataIn[j, i + batchOffset] = (dataIn[j, i + batchOffset] + dataIn[j, i - 1 + batchOffset]) / 2;

                            // The smoothing just above averages each sample with its
                            // already-smoothed neighbour, so the effect builds up: samples 0, 8, 8
                            // become 0, 4, 6. Statistics then cover only columns 1 to 62.
                            for (i = 1; i < (64 - 1); i++)      // to find average
                            {
                                sumVal += dataIn[j, i + batchOffset];                       //Add This data point to the avg counter
                                if (Math.Abs(dataIn[j, i + batchOffset]) > tempMax[j])     // how MinMax is found
                                    tempMax[j] = Math.Abs(dataIn[j, i + batchOffset]);      // adjusts if necessary
                                if (Math.Abs(dataIn[j, i + batchOffset]) < tempMin[j])
                                    tempMin[j] = Math.Abs(dataIn[j, i + batchOffset]);
                            }

                            // 62 samples are summed, so the divisor is 64 - 2. Min and max use
                            // magnitudes, but the average keeps signs, so positive and negative
                            // swings cancel.
                            tempAvg[j] = sumVal / (64 - (2 * 1));         //Calculate for average of 64 (1 left over)

                        }
                    }
                    for (j = 0; j < dataIn.GetLength(0); j++)
                    {
                        double dmin = 0.0;

                        for (i = 0; i < 64; i++)
                        {
                            // dmin is the spread between the largest and smallest magnitude; it is
                            // the same for every sample of the row.
                            dmin = Math.Abs(tempMax[j] - tempMin[j]);

                            switch (_FilterToUse)
                            {
                                case FilterType.No_Coating:
                                    // tempMin + dmin / 2 > dmin reduces to tempMin > tempMax / 3.
                                    // Magnitudes 10 to 25 pass (17.5 > 15) and 5 to 25 fail (15 >
                                    // 20 is false); the average must also exceed the DC threshold.
                                    if ((tempMin[j] + dmin / 2.0) > dmin && (Math.Abs(tempAvg[j]) > _DCThreshold))
                                        filterNow = true;
                                    else
                                        filterNow = false;

                                    // Positive samples lose tempMin and negative ones gain it,
                                    // pulling both toward zero: with tempMin 10, 30 becomes 20 and
                                    // -30 becomes -20.
                                    if (dataIn[j, i + batchOffset] < 0) // This small excerpt is necessary for no_coating because there are many
                                        absDataValue = -tempMin[j];     // FMC Signals which are composed of mainly negative peaks. We need to be 
                                    else                                // sure to detect average DC here, without degrading negative peaks.
                                        absDataValue = tempMin[j];
                                    break;
                                case FilterType.Thin_Coating:
                                    // Thin_Coating drops the magnitude-ratio test and decides on
                                    // the average alone, then adjusts by tempMin in the same
                                    // signed way.
                                    filterNow = (Math.Abs(tempAvg[j]) > _DCThreshold);
                                    if (dataIn[j, i + batchOffset] < 0) // This smalldd excerpt is similar to the "no coating" selection; because there can be
                                        absDataValue = -tempMin[j];     // presumably, some half-cycle signals, I will hesitate to use tempAvg as the
                                    else                                // adjusting value. ( Expect level change to negative peak signal?? )
                                        absDataValue = tempMin[j];
                                    break;
                                case FilterType.Thick_Coating:
                                    // Thick_Coating doubles the threshold, so 4.5 becomes 9, and
                                    // subtracts the signed average from every sample, so a row
                                    // averaging 12 shifts down by 12.
                                    filterNow = (Math.Abs(tempAvg[j]) > (_DCThreshold * 2.0));
                                    absDataValue = tempAvg[j];
                                    break;
                                // Reached only by a FilterType value outside the three named ones;
                                // it repeats No_Coating, and it makes filterNow and absDataValue
                                // assigned on every path, as the compiler requires.
                                default:
                                    if ((tempMin[j] + dmin / 2.0) > dmin && (Math.Abs(tempAvg[j]) > _DCThreshold))
                                        filterNow = true;
                                    else
                                        filterNow = false;
                                    if (dataIn[j, i + batchOffset] < 0) // This small excerpt is necessary for no_coating because there are many
                                        absDataValue = -tempMin[j];     // FMC Signals which are composed of mainly negative peaks. We need to be 
                                    else                                // sure to detect average DC here, without degrading negative peaks.
                                        absDataValue = tempMin[j];
                                    break;
                            }
                            // Values come from the smoothed row whenever smoothing ran, so rows
                            // that are not filtered can still differ from the source by more than
                            // the offset.
                            if (filterNow == false) dataOut[j, i + batchOffset] = dataIn[j, i + batchOffset] + _ZeroOffset;
                            else dataOut[j, i + batchOffset] = dataIn[j, i + batchOffset] - absDataValue + _ZeroOffset;
                            //******************************************************************************************
                            // AND apply Zero Reference to Out.
                            //******************************************************************************************
                        }
                    }
                }
            }

            // Removal comes before Add, so the output may reuse the source name; an output key
            // that already exists makes Add throw.
            if (_consuming)
                previousData.Remove(_source);
            previousData.Add(_output, dataOut);

            // Clearing the fields leaves the instance holding no data between calls, while the
            // output array stays in the dictionary.
            dataIn = null;
            dataOut = null;
            GC.Collect(); //Attempt to clear out memory
        }

        public void GenerateStructure()
        {

        }

        public void GenerateStructure(int sourceLength, int sourceWidth)
        {

        }

        /// <summary>
        /// Until this receives non-null peaks, ApplyFilter only adds the zero offset.
        /// </summary>
        public void SetCalibrationPeaks(ConfigDetails peaks, TopBottomSetting TB)
        {
            _calibrationPeaks = peaks;
            TBSettings = TB;
        }
    }
}
