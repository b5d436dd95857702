/*
 * Smooths a stored dataset with a forward-then-backward FIR pass, one line at a time. Each row
 * (ACROSS) or column (ALONG) is taken from a FilterAdapter2DTo1D and handed to SetData, which pads
 * both ends with mirrored samples. FiltFilt then runs it through the bParameter taps in both
 * directions and trims it back to its length, and the line is written back. Afterwards the
 * adapter's data is stored under Name. The constructors run GenerateStructure, which records the
 * filter order, and lines shorter than the tap count are left unchanged.
 */
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace MilaBex.SignalProcessing {
    [Serializable]
    public class FIRFilter : IFilter, IGpuFilter, IMinimumDataLength {
        private bool Consuming;
        private FilterAdapter2DTo1D.FilterDirection Direction;
        private FilterAdapter2DTo1D Fa2D;

        public event DataIssue DataTooShort;

        [XmlIgnore]
        private double Gain;

        private int Index = -1;
        private string Name;
        private int WorkOnBatches;
        private double[] bParameter;

        [XmlIgnore]
        private int col;

        [XmlIgnore]
        private int ord;

        [XmlIgnore]
        private int row;

        [XmlIgnore]
        private int sourceLength;

        private IComputeFIR computeFIR;

        private int NumberOfScanLines;

        /// <summary>
        /// The direction decides which dimension counts as the filtered line length: ACROSS uses
        /// sourceWidth and ALONG uses sourceLength. Any other direction leaves it at 0.
        /// </summary>
        public FIRFilter(int Index, string Name, bool Consuming, int WorkOnBatches, double[] bParameter, int sourceLength, int sourceWidth, FilterAdapter2DTo1D.FilterDirection Direction) {
            this.Name = Name;
            this.bParameter = bParameter;
            this.Consuming = Consuming;
            this.Index = Index;
            this.WorkOnBatches = WorkOnBatches;

            if (Direction == FilterAdapter2DTo1D.FilterDirection.ACROSS) {
                this.sourceLength = sourceWidth;
            }
            else if (Direction == FilterAdapter2DTo1D.FilterDirection.ALONG) {
                this.sourceLength = sourceLength;
            }

            this.Direction = Direction;

            GenerateStructure();
        }

        /// <summary>
        /// Same as the other constructor, except that a NumberOfScanLines above 0 limits ACROSS
        /// filtering to rows 0 through NumberOfScanLines minus 1. The other constructor leaves it
        /// at 0, which means all rows.
        /// </summary>
        public FIRFilter(int Index, string Name, bool Consuming, int WorkOnBatches, double[] bParameter, int sourceLength, int sourceWidth, FilterAdapter2DTo1D.FilterDirection Direction, int NumberOfScanLines) {
            this.Name = Name;
            this.bParameter = bParameter;
            this.Consuming = Consuming;
            this.Index = Index;
            this.WorkOnBatches = WorkOnBatches;
            this.NumberOfScanLines = NumberOfScanLines;

            if (Direction == FilterAdapter2DTo1D.FilterDirection.ACROSS) {
                this.sourceLength = sourceWidth;
            }
            else if (Direction == FilterAdapter2DTo1D.FilterDirection.ALONG) {
                this.sourceLength = sourceLength;
            }

            this.Direction = Direction;

            GenerateStructure();
        }

        public void ApplyFilter(ref Dictionary<string, double[,]> previousData, int batches) {
            Fa2D = new FilterAdapter2DTo1D();
            Fa2D.SetData(
                    previousData.ElementAt(StoredDataIndexer.GetIndex(Index, ref previousData)).Value,
                    batches
                    );

            if (Direction == FilterAdapter2DTo1D.FilterDirection.ACROSS) {
                Stopwatch watch = new Stopwatch();
                watch.Start();

                int firstrow;
                int lastrow;

                if (NumberOfScanLines > 0) {
                    firstrow = 0;
                    lastrow = NumberOfScanLines;
                }
                else {
                    firstrow = 0;
                    lastrow = Fa2D.GetLength(0);
                }

                for (int batch = 0; batch < batches; batch++) {
                    // Rows are read and written inside the current batch, and batches whose bit in
                    // WorkOnBatches is clear keep their unfiltered values, as in ALONG.
                    if (((WorkOnBatches >> batch) & 1) == 0) {
                        continue;
                    }
                    Fa2D.SetBatch(batch);
                    Parallel.For(firstrow, lastrow, row => {
                        double[] values = Fa2D.GetRow(row);
                        double[] data = SetData(ref values);
                        // A null from SetData means the row is shorter than the tap count, so the
                        // row keeps its unfiltered values.
                        if (data == null) return;
                        double[] result = FiltFilt(data);

                        Fa2D.SetRow(row, ref result);
                    });
                }

                watch.Stop();
            }
            else if (Direction == FilterAdapter2DTo1D.FilterDirection.ALONG) {
                Stopwatch watch = new Stopwatch();
                watch.Start();

                int firstcol = 0;
                int lastcol = Fa2D.GetLength(1);

                Parallel.For(firstcol, lastcol, col => {
                    // Maps a column to its batch by proportion: column 130 of 256 with 4 batches
                    // gives 520 / 256 = 2. Columns whose bit in WorkOnBatches is clear are
                    // skipped.
                    int batch = col * batches / Fa2D.GetLength(1);
                    if (((WorkOnBatches >> batch) & 1) == 0) {
                        return;
                    }
                    double[] values = Fa2D.GetColumn(col);
                    double[] data = SetData(ref values);
                    if (data == null) return;
                    double[] result = FiltFilt(data);

                    Fa2D.SetColumn(col, ref result);
                });

                watch.Stop();
            }
            else {
                throw new Exception("Direction not supported");
            }

            if (Consuming) {
                previousData.Remove(StoredDataIndexer.GetKey(Index, ref previousData));
            }

            previousData.Add(Name, Fa2D.GetData());

            Fa2D = null;
            // Once bParameter is cleared, the instance is good for only one ApplyFilter call,
            // because SetData, FiltFilt and GetMinimumDataLength all read it.
            bParameter = null;
            computeFIR = null;

            // Forces a collection so that the memory dropped by the lines above is reclaimed right
            // away.
            GC.Collect();
        }

        public void GenerateStructure(int sourceLength, int sourceWidth) {
            if (Direction == FilterAdapter2DTo1D.FilterDirection.ACROSS) {
                this.sourceLength = sourceWidth;
            }
            else if (Direction == FilterAdapter2DTo1D.FilterDirection.ALONG) {
                this.sourceLength = sourceLength;
            }

            GenerateStructure();
        }

        public void GenerateStructure() {
            // The handler is attached only around the check, so invoking DataTooShort never meets
            // an empty event, which would throw NullReferenceException.
            DataTooShort += new DataIssue(OnDataTooShort);

            if (sourceLength < 0) {
                DataTooShort();
                DataTooShort -= new DataIssue(OnDataTooShort);
                return;
            }

            DataTooShort -= new DataIssue(OnDataTooShort);

            Gain = (2.0 * (bParameter.Sum()));

            if (Gain < 1)
                Gain = Gain * 2;

            Gain = 1.0f / bParameter.Length;

            ord = bParameter.Length - 1;
        }

        /// <summary>
        /// Pads the line with mirrored ends so the taps have data past both edges. With 3 taps,
        /// [1,2,3,4,5] becomes [3,2,1,1,2,3,4,5,5,4,3], of length 2*3+5. Returns null when the line
        /// is shorter than the tap count.
        /// </summary>
        public double[] SetData(ref double[] source) {
            DataTooShort += new DataIssue(OnDataTooShort);
            if (source.Length < bParameter.Length) {
                DataTooShort();
                DataTooShort -= new DataIssue(OnDataTooShort);
                return null;
            }

            double[] firstPart = new double[bParameter.Length];
            double[] preped = new double[(2 * bParameter.Length) + source.Length];
            DataTooShort -= new DataIssue(OnDataTooShort);

            Array.Copy(source, 0, firstPart, 0, bParameter.Length);
            Array.Reverse(firstPart);
            Array.Copy(firstPart, 0, preped, 0, firstPart.Length);

            Array.Copy(source, source.Length - bParameter.Length, firstPart, 0, bParameter.Length);
            Array.Reverse(firstPart);
            Array.Copy(firstPart, 0, preped, source.Length + bParameter.Length, firstPart.Length);

            Array.Copy(source, 0, preped, bParameter.Length, source.Length);

            return preped;
        }

        private void OnDataTooShort() {
        }

        /// <summary>
        /// Forward-looking FIR: y[n] is the sum of bParameter[k]*x[n+k], and taps that reach past
        /// the end are dropped. With taps [0.5,0.5] and x = [2,4,6], y is [3,5,3]. x and y must be
        /// different arrays of equal length, since y[n] is zeroed before x[n] is read.
        /// </summary>
        public virtual void Filter(ref double[] x, ref double[] y) {
            int n = 0;
            for (n = 0; n < x.Length; n++) {
                // init
                y[n] = 0;

                for (int k = 0; k < bParameter.Length; k++) {
                    if ((n + k) < x.Length)
                        y[n] += bParameter[k] * x[n + k];
                }

            }
        }

        /// <summary>
        /// The first pass writes into r_reversed, which is then reversed and filtered back into r,
        /// so every sample is weighted in both directions. The middle part, which drops
        /// bParameter.Length padding samples from each end, is copied out and reversed to restore
        /// the original order and the unpadded length.
        /// </summary>
        private double[] FiltFilt(double[] data) {
            double[] result = new double[data.Length - 2 * bParameter.Length];
            double[] r = (double[])data.Clone();
            double[] r_reversed = (double[])data.Clone();
            Filter(ref r, ref r_reversed);

            Array.Reverse(r_reversed);
            Filter(ref r_reversed, ref r);

            Array.Copy(r, bParameter.Length, result, 0, result.Length);
            Array.Reverse(result);

            return result;
        }

        /// <summary>
        /// Matches the test in SetData: lines shorter than this are not filtered.
        /// </summary>
        public int GetMinimumDataLength() {
            return bParameter.Length;
        }

        /// <summary>
        /// The GPU path does no filtering. It registers the texture of the last dictionary entry
        /// under Name as the same object, and an empty dictionary stores null.
        /// </summary>
        public void ApplyFilter(ref Dictionary<string, Texture2D> previousDataGpu) {
            previousDataGpu.Add(Name, previousDataGpu.ElementAtOrDefault(previousDataGpu.Count() - 1).Value);
        }
    }
}
