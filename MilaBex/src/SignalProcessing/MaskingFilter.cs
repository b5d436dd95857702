/*
 * Builds a mask from a stored dataset. In each selected batch, cells on the chosen side of that
 * batch's threshold get Value (1 unless given) and all other cells get 0. The source is read by
 * index through StoredDataIndexer and optionally removed, and the mask is stored under Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MilaBex.SignalProcessing {
    /// <summary>
    /// This filter will mask unwanted signals.
    /// </summary>
    [Serializable]
    internal class MaskingFilter : IFilter {
        private bool Consuming;
        private int Index;
        private bool[] MaskingDirection;
        private string Name;
        private double[] Threshold;
        private double Value;
        private int WorkOnBatches;
        private double[,] data;

        public MaskingFilter(int Index, string Name, bool Consuming, int WorkOnBatches, double[] Threshold, bool[] Direction)
            : this(Index, Name, Consuming, WorkOnBatches, Threshold, Direction, 1) {
        }

        /// <summary>
        /// This filter will mask unwanted signals.
        /// </summary>
        /// <param name="Index">The data to take as a source.</param>
        /// <param name="Name">The name of the data in the Filtered Data.</param>
        /// <param name="Threshold">The thresholds to mask out.</param>
        /// <param name="Direction">If the former index is higher than the threshold.</param>
        /// <param name="Value">The value that the filter will mask.</param>
        public MaskingFilter(int Index, string Name, bool Consuming, int WorkOnBatches, double[] Threshold, bool[] Direction, double Value) {
            this.Name = Name;
            this.Index = Index;
            this.Threshold = Threshold;
            this.Value = Value;

            this.WorkOnBatches = WorkOnBatches;
            this.Consuming = Consuming;

            this.MaskingDirection = Direction;
        }

        public void ApplyFilter(ref Dictionary<string, double[,]> previousData, int batches) {
            data = previousData.ElementAt(StoredDataIndexer.GetIndex(Index, ref previousData)).Value;

            int batch;
            double[,] result = new double[data.GetLength(0), data.GetLength(1)];

            for (int col = 0; col < data.GetLength(1); col++) {
                // Maps columns to batches by proportion, which also works for uneven widths: with
                // 100 columns in 3 batches, column 33 falls in batch 0 (99/100) and column 34 in
                // batch 1 (102/100).
                batch = col * batches / data.GetLength(1);

                if (((WorkOnBatches >> batch) & 1) != 0) {
                    // Threshold and MaskingDirection are indexed by batch, so each needs an entry
                    // for every selected batch.
                    double threshold = Threshold[batch];

                    for (int row = 0; row < data.GetLength(0); row++) {
                        // && binds tighter than ||. A direction of true masks values at or above
                        // the threshold, and false masks values at or below it. With threshold 50
                        // and true, 60 is masked and 40 is not.
                        if (data[row, col] >= threshold && MaskingDirection[batch] || data[row, col] <= threshold && !MaskingDirection[batch]) {
                            result[row, col] = Value;
                        }
                    }
                }
            }

            if (Consuming) {
                previousData.Remove(StoredDataIndexer.GetKey(Index, ref previousData));
            }

            previousData.Add(Name, result);
        }

        public void GenerateStructure() {
        }

        public void GenerateStructure(int sourceLength, int sourceWidth) {
        }
    }
}
