using System;

namespace MilaBex.SignalProcessing
{
    /// <summary>
    /// Views a [rows, columns] array as side-by-side batches of equal width (for example 256
    /// columns as four batches of 64). Rows are read and written inside the current batch;
    /// columns are addressed across the whole width.
    /// </summary>
    [Serializable]
    public class FilterAdapter2DTo1D
    {
        public enum FilterDirection
        {
            ALONG,
            ACROSS
        }

        private double[,] data;
        private int batches = 1;
        private int batch;

        /// <summary>
        /// Takes a copy of the data, so the caller's array is left as it is.
        /// </summary>
        public void SetData(double[,] source, int batches)
        {
            data = (double[,])source.Clone();
            this.batches = Math.Max(1, batches);
            batch = 0;
        }

        public void SetBatch(int batch)
        {
            if (batch < 0 || batch >= batches)
                throw new ArgumentOutOfRangeException("batch");
            this.batch = batch;
        }

        private int BatchWidth
        {
            get { return data.GetLength(1) / batches; }
        }

        public int GetLength(int dimension)
        {
            return data.GetLength(dimension);
        }

        public double[] GetRow(int row)
        {
            var width = BatchWidth;
            var values = new double[width];
            for (var i = 0; i < width; i++)
                values[i] = data[row, batch * width + i];
            return values;
        }

        public void SetRow(int row, ref double[] values)
        {
            var width = Math.Min(BatchWidth, values.Length);
            for (var i = 0; i < width; i++)
                data[row, batch * BatchWidth + i] = values[i];
        }

        public double[] GetColumn(int column)
        {
            var values = new double[data.GetLength(0)];
            for (var i = 0; i < values.Length; i++)
                values[i] = data[i, column];
            return values;
        }

        public void SetColumn(int column, ref double[] values)
        {
            var length = Math.Min(data.GetLength(0), values.Length);
            for (var i = 0; i < length; i++)
                data[i, column] = values[i];
        }

        public double[,] GetData()
        {
            return data;
        }

        /// <summary>
        /// The rows from 'from' on, 'count' of them (fewer where the data ends).
        /// </summary>
        public double[,] GetData(int from, int count)
        {
            count = Math.Max(0, Math.Min(count, data.GetLength(0) - from));
            var width = data.GetLength(1);
            var result = new double[count, width];
            Buffer.BlockCopy(data, from * width * sizeof(double), result, 0, count * width * sizeof(double));
            return result;
        }
    }
}
