/*
 * Builds a 0/1 map for each selected batch. It finds the batch's largest value, takes its
 * reciprocal, and marks each cell whose value times that reciprocal exceeds 0.05, that is, cells
 * above 5% of the batch maximum. The map is stored under Name, and when Consuming is set the
 * source under Index is removed first.
 */
using System;
using System.Collections.Generic;

namespace MilaBex.SignalProcessing {
    /// <summary>
    /// This uses the filter manager to return all the places where there are local max and min, for a given threshold.
    /// </summary>
    [Serializable]
    internal class FindMaxMinFilter : IFilter {
        private bool Consuming;
        private string Index;
        private string Name;
        private int WorkOnBatches;

        public FindMaxMinFilter(string Index, string Name, bool Consuming, int WorkOnBatches) {
            this.Index = Index;
            this.Name = Name;
            this.Consuming = Consuming;
            this.WorkOnBatches = WorkOnBatches;
        }

        public void ApplyFilter(ref Dictionary<string, double[,]> previousData, int batches) {
            double[,] source = previousData[Index];
            double[,] result = new double[source.GetLength(0), source.GetLength(1)];

            int i, j, k;

            int batch_width = source.GetLength(1) / batches;

            for (k = 0; k < batches; k++) {
                // Bit k of WorkOnBatches selects batch k. With 5 (binary 101) only batches 0 and 2
                // are scanned, and every other column stays 0 in the result.
                if (((WorkOnBatches >> k) & 1) == 1) {
                    double valueMax = Double.MaxValue;
                    double valueMin = Double.MinValue;
                    int offset = k * batch_width;

                    for (i = 0; i < source.GetLength(0); i++) {
                        for (j = 0; j < batch_width; j++) {
                            valueMax = Math.Min(valueMax, source[i, j + offset]);
                            valueMin = Math.Max(valueMin, source[i, j + offset]);
                        }
                    }

                    // After the scan valueMin holds the batch maximum. For example, a maximum of
                    // 200 gives 0.005, so a cell of 12 (0.06) is marked and a cell of 8 (0.04) is
                    // not.
                    valueMin = 1 / valueMin;

                    for (i = 0; i < source.GetLength(0); i++) {
                        for (j = 0; j < batch_width; j++) {
                            if (source[i, j + offset] * valueMin > 0.05) {
                                result[i, j + offset] = 1;
                            }
                        }
                    }
                }
            }

            if (Consuming) {
                previousData.Remove(Index);
            }

            // Dictionary.Add throws if Name is already a key.
            previousData.Add(Name, result);
        }

        public void GenerateStructure() { }

        public void GenerateStructure(int sourceLength, int sourceWidth) { }
    }
}
