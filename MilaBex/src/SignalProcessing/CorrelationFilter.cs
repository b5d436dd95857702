/*
 * Correlates each selected band of a stored array with that band's mask. At each window position
 * it takes the mean of the source under the window and adds (mask minus mask mean) times (source
 * minus window mean) into every output cell the window covers, so each output cell collects
 * contributions from all windows that overlap it. The source is found by key Index, the result is
 * added under Name, and with Consuming set the source is removed first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MilaBex.SignalProcessing
{
    [Serializable]
	class CorrelationFilter : IFilter
	{
        private bool Consuming;

        private string Index;

        private string Name;

        private int WorkOnBatches;

        /// <summary>
        /// One mask per band, chosen by band number, so the list needs an entry for every band
        /// whose bit is set.
        /// </summary>
        private List<double[,]> maskList;

        public CorrelationFilter(string Index, string Name, bool Consuming, int WorkOnBatches, List<double[,]> masks)
        {
            this.Index = Index;
            this.Consuming = Consuming;
            this.WorkOnBatches = WorkOnBatches;
            this.maskList = masks;
            this.Name = Name;
        }
        public void ApplyFilter(ref Dictionary<String, double[,]> previousData, int batches)
        {
            double[,] sourceData = previousData[this.Index];
            double[,] newData = new double[sourceData.GetLength(0), sourceData.GetLength(1)];
            int i, j, k, l, rows, cols, maskCount, batchOffset;
            double rowAverage, maskAverage;
            // oldbatch is the band width; leftover columns, when the width does not divide evenly,
            // stay zero.
            int oldbatch = sourceData.GetLength(1) / batches;
            for (int batch = 0; batch < batches; batch++)
            {
                if ((WorkOnBatches >> batch & 1) == 1)
                {
                    rowAverage = 0.0;
                    maskAverage = 0.0;
                    double[,] mask = maskList[batch];
                    maskCount = mask.GetLength(0) * mask.GetLength(1);
                    batchOffset = batch * oldbatch;
                    for (k = 0; k < mask.GetLength(0); k++)
                    {
                        for (l = 0; l < mask.GetLength(1); l++)
                        {
                            maskAverage += mask[k, l];
                        }
                    }

                    // The mask mean is computed once per band and taken off every mask entry
                    // below.
                    maskAverage = maskAverage / maskCount;
                    for (i = 0; i < sourceData.GetLength(0); i++)
                    {
                        for (j = 0; j < oldbatch; j++)
                        {
                            rowAverage = 0.0;
                            // Windows extend down and right from (i, j). Indices past the last row
                            // or the band's last column repeat that edge, so a 3 by 3 mask at the
                            // last row reads that row three times.
                            for (k = 0; k < mask.GetLength(0); k++)
                            {
                                rows = i + k;
                                if (rows >= sourceData.GetLength(0))
                                {
                                    rows = sourceData.GetLength(0) - 1;
                                }
                                for (l = 0; l < mask.GetLength(1); l++)
                                {
                                    cols = j + l;
                                    if (cols >= oldbatch)
                                    {
                                        cols = oldbatch - 1;
                                    }
                                    rowAverage += sourceData[rows, cols + batchOffset];
                                }
                            }




                            rowAverage = rowAverage / maskCount;

                            for (k = 0; k < mask.GetLength(0); k++)
                            {
                                rows = i + k;
                                if (rows >= sourceData.GetLength(0))
                                {
                                    rows = sourceData.GetLength(0) - 1;
                                }
                                for (l = 0; l < mask.GetLength(1); l++)
                                {
                                    cols = j + l;
                                    if (cols >= oldbatch)
                                    {
                                        cols = oldbatch - 1;
                                    }
                                    // Because of clamping, edge cells are the target of several
                                    // terms from the same window, so they build up more sums than
                                    // interior cells.
                                    newData[rows, cols + batchOffset] += (mask[k, l] - maskAverage) * (sourceData[rows, cols + batchOffset] - rowAverage);
                                }

                            }
                        }
                    }

                }
            }
            if (Consuming)
            {
                previousData.Remove(this.Index);
            }
            previousData.Add(this.Name, newData);


        }
        public void GenerateStructure()
        {
        }
        public void GenerateStructure(int sourceLength, int sourceWidth)
        {
        }
	}
}
