/*
 * Combines two 64-column batches of one data set column by column, writing either their mean or
 * their larger value into the second batch's columns of a copy, and stores the copy under the
 * output key; the first batch and all other columns keep the source values.
 */
using System;
using System.Collections.Generic;


namespace MilaBex.SignalProcessing
{
    public class CombineTwoBatches : IFilter
    {
        string _source;
        string _output;
        bool _consuming;
        int _workOnBatches;
        int _workOnBatches2;
        int _windowLength;
        CombineType _Operation;

        public enum CombineType { Average, Max }

        /// <summary>
        /// batch1 and batch2 are batch indices, each turned into a column offset of index * 64.
        /// </summary>
        public CombineTwoBatches(string sourceData, string outputData, Int32 batch1, Int32 batch2, bool consuming, CombineType Operation)
        {
            _source = sourceData;
            _output = outputData;
            _workOnBatches = batch1;
            _workOnBatches2 = batch2;
            _consuming = consuming;
            _Operation = Operation;
        }

        /// <summary>
        /// Example with batch1 = 0 and batch2 = 2: values 10 at column 3 and 30 at column 131 give
        /// 20 at column 131 for Average and 30 for Max. Both batch * 64 + 63 values must lie inside
        /// the source width.
        /// </summary>
        public void ApplyFilter(ref Dictionary<string, double[,]> previousData, int batches)
        {
            double[,] Source = previousData[_source];
            double[,] Destination = (double[,])previousData[_source].Clone();

            int ScanWidthPerBatch = Source.GetLength(1) / batches;
            int firstOffset = _workOnBatches * 64;
            int secondOffset = _workOnBatches2 * 64;

            for (int Column = 0; Column < 64; Column++)
            {
                for (int Row = 0; Row < Source.GetLength(0); Row++)
                {
                    switch (_Operation)
                    {
                        case CombineType.Average:
                            // This is the arithmetic mean of the two batches.
                            Destination[Row, Column + secondOffset] = (Source[Row, Column + firstOffset] + Source[Row, Column + secondOffset]) / 2.0;
                            break;
                        case CombineType.Max:
                            if (Source[Row, Column + firstOffset] > Source[Row, Column + secondOffset])
                            {
                                Destination[Row, Column + secondOffset] = Source[Row, Column + firstOffset];
                            }
                            else
                            {
                                Destination[Row, Column + secondOffset] = Source[Row, Column + secondOffset];
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            // Removing the source first lets the output reuse the source key when consuming;
            // otherwise Add throws on an existing key.
            if (_consuming)
                previousData.Remove(_source);
            previousData.Add(_output, Destination);
        }

        public void GenerateStructure()
        {
        }

        public void GenerateStructure(Int32 sourceLength, Int32 sourceWidth)
        {
        }
    }
}
