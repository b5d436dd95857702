/*
 * Spreads high values outward with a maximum over a cross-shaped neighbourhood, batch by batch. In
 * each selected batch every cell becomes the largest of two ranges: its batch row within
 * Factors[k].X columns either side, and its source column within Factors[k].Y rows above and
 * below, both clipped at the edges. Unselected batches stay 0. The source is kept, and the result
 * is stored under Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MilaBex.SignalProcessing {
    [Serializable]
    internal class GrowFilterFactor {
        public int X;
        public int Y;

        public GrowFilterFactor(int X, int Y) {
            this.X = X;
            this.Y = Y;
        }
    }

    [Serializable]
    internal class GrowFilter : IFilter {
        // For each batchwidth, these two gives the neighbourhood size.

        private List<GrowFilterFactor> Factors;
        private int Index;
        private string Name;
        private int WorkOnBatches;
        private FilterAdapter2DTo1D Fa2D = new FilterAdapter2DTo1D();

        /// <summary>
        /// Factors is indexed by batch number, so it needs an entry for every selected batch.
        /// </summary>
        public GrowFilter(int Index, string Name, int WorkOnBatches, List<GrowFilterFactor> Factors) {
            this.Name = Name;
            this.Index = Index;
            this.Factors = Factors;

            this.WorkOnBatches = WorkOnBatches;
        }

        public void ApplyFilter(ref Dictionary<string, double[,]> previousData, int batches) {
            double[,] source = previousData.ElementAt(StoredDataIndexer.GetIndex(Index, ref previousData)).Value;

            Fa2D.SetData(source, batches);

            double[,] result = new double[Fa2D.GetLength(0), Fa2D.GetLength(1)];
            for (int k = 0; k < batches; k++) {
                if (((WorkOnBatches >> k) & 1) != 0) {
                    Fa2D.SetBatch(k);

                    int offset = k * Fa2D.GetLength(1) / batches;
                    int i, j, i1, i2, j1, j2;

                    // Grow in X first
                    for (i = 0; i < Fa2D.GetLength(0); i++) {
                        // The vertical reach comes from Y and is clipped to the first and last
                        // row. For example, Y = 2 at row 1 gives rows 0 to 3.
                        i1 = i - Factors[k].Y; // Search down
                        i2 = i + Factors[k].Y; // Search up

                        if (i1 < 0)
                            i1 = 0;
                        if (i2 >= Fa2D.GetLength(0))
                            i2 = Fa2D.GetLength(0) - 1;

                        double[] row = Fa2D.GetRow(i);

                        for (int d = 0; d < row.Length; d++) {
                            j1 = d - Factors[k].X;
                            j2 = d + Factors[k].X;

                            if (j1 < 0)
                                j1 = 0;
                            if (j2 >= row.Length)
                                j2 = row.Length - 1;

                            for (j = j1; j <= j2; j++) {
                                result[i, d + offset] = Math.Max(result[i, d + offset], row[j]);
                            }

                            result[i, d + offset] = row.Skip(j1).Take(j2 - j1 + 1).Max();

                            // The vertical maxima read the unmodified source rather than grown
                            // values, which gives the cross shape. With X = 1 and Y = 2, cell
                            // (5,10) takes columns 9 to 11 of row 5 and rows 3 to 7 of column 10.
                            for (j = i1; j <= i2; j++) {
                                result[i, d + offset] = Math.Max(result[i, d + offset], source[j, d + offset]);
                            }
                        }
                    }
                }
            }

            previousData.Add(Name, result);
        }

        public void GenerateStructure() {
        }

        public void GenerateStructure(int sourceLength, int sourceWidth) {
        }
    }
}
