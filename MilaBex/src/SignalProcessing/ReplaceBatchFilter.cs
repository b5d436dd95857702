/*
 * Copies every row of batch FromBatch over the same rows of batch ToBatch through a
 * FilterAdapter2DTo1D and stores the adapter's data under Name. The source entry is always kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MilaBex.SignalProcessing {
    [Serializable]
    internal class ReplaceBatchFilter : IFilter {
        private bool Consuming;
        private int FromBatch;

        private int Index;
        private string Name;
        private int ToBatch;
        private FilterAdapter2DTo1D Fa2D = new FilterAdapter2DTo1D();

        public ReplaceBatchFilter(int Index, string Name, int FromBatch, int ToBatch, bool Consuming) {
            this.Index = Index;
            this.Name = Name;
            this.Consuming = Consuming;
            this.FromBatch = FromBatch;
            this.ToBatch = ToBatch;
        }

        public void ApplyFilter(ref Dictionary<string, double[,]> previousData, int batches) {
            Fa2D.SetData(previousData.ElementAt(StoredDataIndexer.GetIndex(Index, ref previousData)).Value, batches);

            for (int i = 0; i < Fa2D.GetLength(0); i++) {
                // The batch is reselected before each read and each write, so GetRow takes the row
                // from FromBatch and SetRow puts it into ToBatch.
                Fa2D.SetBatch(FromBatch);
                double[] row = Fa2D.GetRow(i);
                Fa2D.SetBatch(ToBatch);
                Fa2D.SetRow(i, ref row);
            }
            previousData.Add(Name, Fa2D.GetData());
        }

        public void GenerateStructure() {
        }

        public void GenerateStructure(int sourceLength, int sourceWidth) {
        }
    }
}
