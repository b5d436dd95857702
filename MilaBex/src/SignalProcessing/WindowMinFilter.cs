/*
 * Replaces each value in the selected bands with the minimum of a window that starts at that
 * column and reaches _windowLength columns to the right within the same row and band. Bands are
 * chosen by the bits of _workOnBatches; bands left out stay zero. The result is added under
 * _output, and with _consuming set the source is removed first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MilaBex.SignalProcessing
{
    public class WindowMinFilter : IFilter
    {
        private string _source;
        private string _output;
        private bool _consuming;
        private int _workOnBatches;
        private int _windowLength;

        /// <summary>
        /// The batches argument here is the band bit mask, not a band count.
        /// </summary>
        public WindowMinFilter(string sourceData, string outputData, int batches, int windowLength, Boolean consuming)
        {
            this._source = sourceData;
            this._output = outputData;
            this._workOnBatches = batches;
            this._windowLength = windowLength;
            this._consuming = consuming;
        }

        public void ApplyFilter(ref Dictionary<string, double[,]> previousData, int batches)
        {
            double[,] sourceData = previousData[this._source];
            double[,] newData = new double[sourceData.GetLength(0), sourceData.GetLength(1)];


            // oldbatch is the band width; leftover columns, when the width does not divide evenly,
            // stay zero in the output.
            int oldbatch = sourceData.GetLength(1) / batches;
            int oldindex;
            int winIndex;
            double minValue;

            for (int batch = 0; batch < batches; batch++)
            {
                // Example: a mask of 2 (binary 10) processes only band 1.
                if ((_workOnBatches >> batch & 1) != 0)
                {
                    oldindex = batch * oldbatch;
                    for (int i = 0; i < sourceData.GetLength(0); i++)
                    {
                        for (int j = 0; j < oldbatch; j++)
                        {
                            // A window length of zero or less leaves Double.MaxValue in every
                            // processed cell.
                            minValue = Double.MaxValue;
                            for (int k = 0; k < _windowLength; k++)
                            {
                                winIndex = j + k;

                                // The window stops at the band width, so windows near the end
                                // of a band are shorter.
                                if (winIndex >= oldbatch)
                                {
                                    break;
                                }

                                minValue = Math.Min(minValue, sourceData[i, (winIndex) + oldindex]);

                            }
                            // Example: in a band 64 wide, window 3 at j equal to 62 takes the
                            // minimum of columns 62 and 63 only.
                            newData[i, (j) + oldindex] = minValue;
                        }
                    }

                }
            }
            // Removing first lets _output reuse the source key; otherwise Add throws if _output
            // already exists.
            if (_consuming)
            {
                previousData.Remove(_source);
            }
            previousData.Add(_output, newData);
        }


        public void GenerateStructure()
        {
        }
        public void GenerateStructure(int sourceLength, int sourceWidth)
        {
        }
    }
}
