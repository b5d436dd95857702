/*
 * Replaces each row (ACROSS) or column (ALONG) of a stored dataset with the running sum of its
 * samples minus 128. An Index of -1 reads the last entry, and the adapter's data is stored under
 * Name. SetData binds the line to X, Integrate fills Y, and Y is written back through the adapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MilaBex.SignalProcessing {
    [Serializable]
    internal class IntegratorFilter : IFilter {
        private bool Consuming;
        private FilterAdapter2DTo1D.FilterDirection Direction;

        private int Index;
        private string Name;
        private double[] X;
        private double[] Y;

        /// <summary>
        /// The loop counters live on the instance, so one instance must not run ApplyFilter on two
        /// threads at once.
        /// </summary>
        private int batch;
        private int col;
        private int i;
        private int row;
        private FilterAdapter2DTo1D Fa2D = new FilterAdapter2DTo1D();

        public IntegratorFilter(int Index, string Name, FilterAdapter2DTo1D.FilterDirection Direction, bool Consuming) {
            this.Consuming = Consuming;
            this.Direction = Direction;
            this.Index = Index;
            this.Name = Name;
        }

        public void ApplyFilter(ref Dictionary<string, double[,]> previousData, int batches) {
            // Valid Index values run from -1, meaning the last entry, to Count minus 1. Anything
            // else throws before any data is touched.
            if (Index < -1 || Index >= previousData.Count()) {
                throw new Exception("Can't get data");
            }

            if (Index == -1) {
                Fa2D.SetData(previousData.Last().Value, batches);
            }
            else {
                Fa2D.SetData(previousData.ElementAt(Index).Value, batches);
            }

            if (Direction == FilterAdapter2DTo1D.FilterDirection.ACROSS) {
                for (batch = 0; batch < batches; batch++) {
                    Fa2D.SetBatch(batch);
                    for (row = 0; row < Fa2D.GetLength(0); row++) {
                        double[] values = Fa2D.GetRow(row);
                        SetData(ref values);
                        Integrate();

                        Fa2D.SetRow(row, ref Y);
                    }
                }
            }
            else if (Direction == FilterAdapter2DTo1D.FilterDirection.ALONG) {
                double[] values = new double[Fa2D.GetLength(0)];

                // ALONG ignores batches and integrates every column.
                for (col = 0; col < Fa2D.GetLength(1); col++) {
                    values = Fa2D.GetColumn(col);
                    SetData(ref values);
                    Integrate();

                    Fa2D.SetColumn(col, ref Y);
                }
            }
            else {
                throw new Exception("Direction not supported");
            }

            if (Consuming) {
                previousData.Remove(StoredDataIndexer.GetKey(Index, ref previousData));
            }

            previousData.Add(Name, Fa2D.GetData());
        }

        public void GenerateStructure() {
        }

        public void GenerateStructure(int sourceLength, int sourceWidth) {
        }

        private void SetData(ref double[] source) {
            X = source;
            // Y is reused while lines keep the same length and is resized when the length
            // changes.
            if (Y == null || Y.Length != X.Length)
                Y = new double[X.Length];
        }

        private void Integrate() {
            // Each step adds X minus 128: for X = [130, 127, 128], Y is [2, 1, 1].
            Y[0] = X[0] - 128;

            for (i = 1; i < X.Length; i++) {
                Y[i] = X[i] + Y[i - 1] - 128;
            }
        }
    }
}
