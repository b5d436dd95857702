/*
 * Repairs dropout rows in selected 64-column batches of a matrix. A bad row is replaced by the
 * next good row below it, or by a fixed number when none follows. Only the LeftRight direction
 * does any work. The repaired copy is added under the output key, and the source can be removed
 * first.
 */
using System;
using System.Collections.Generic;

namespace MilaBex.SignalProcessing
{
    public class DataIntegrity : IFilter, IGpuFilter
    {
        public enum Direction
        {
            LeftRight,
            UpDown,
        }
        Direction _MaxDirection;
        string _source;
        string _output;
        bool _consuming;
        /// <summary>
        /// Bit mask where bit i selects batch i, so 6 selects batches 1 and 2.
        /// </summary>
        int _workOnBatches;
        int _windowLength;
        /// <summary>
        /// Value written across a bad row when no good row can be copied.
        /// </summary>
        int _FixingNumber;
        /// <summary>
        /// Will adjust the data looking for drop outs.
        /// </summary>
        /// <param name="sourceData"></param>
        /// <param name="outputData"></param>
        /// <param name="batches"></param>
        public DataIntegrity(string sourceData, string outputData, int batches, Direction MaxDirection, bool consuming, int FixedNumber)
        {
            _source = sourceData;
            _output = outputData;
            _workOnBatches = batches;
            _consuming = consuming;
            _MaxDirection = MaxDirection;
            _FixingNumber = FixedNumber;
        }

        public void ApplyFilter(ref Dictionary<string, double[,]> previousData, int batches)
        {
            double[,] source = previousData[_source];
            double[,] newMatrix = (double[,])previousData[_source].Clone();

            // Each batch spans width / batches columns, but 64 columns are read from each batch
            // start, so each batch needs at least 64 columns.
            int BatchSize = source.GetLength(1) / batches;

            int BatchIterator;
            int Iterator;
            double sum;

            for (BatchIterator = 0; BatchIterator < batches; BatchIterator++)
            {
                if (((_workOnBatches >> BatchIterator) & 0x01) != 0)
                {
                    int BatchStart = BatchIterator * BatchSize;
                    
                    // The last row is never examined, so it always keeps its cloned values.
                    for (int iterator = 0; iterator < source.GetLength(0) - 1; iterator++)
                    {
                        if (_MaxDirection != Direction.UpDown)
                        {
                            sum = 0;
                            // A row is a dropout when its 64-value sum is an exact multiple of 64
                            // (IEEERemainder returns zero), such as an all-zero row. It is also a
                            // dropout when the sum is at least 255 × 64 = 16320, such as a fully
                            // saturated row.
                            for (Iterator = 0; Iterator < 64; Iterator++)
                            {
                                sum += source[iterator, Iterator + BatchStart];
                            }
                            // Every processed row gets its first column copied from its second
                            // before the dropout test.
                            newMatrix[iterator, BatchStart] = newMatrix[iterator, 1 + BatchStart];
                            // If zero then look for next value on array to determine by teh next value should be fixed with
                            // If last row then fix all.
                            if (System.Math.IEEERemainder(sum, 64) == 0 || sum >= (255*64))
                            {
                                // Fix zeroes
                                if (iterator == 0)
                                {
                                    // A bad first row is filled with _FixingNumber without
                                    // searching below.
                                    for (int i = 0; i < 64; i++)
                                    {

                                        newMatrix[iterator, i + BatchStart] = _FixingNumber;
                                    }
                                }
                                else
                                {
                                    int h;
                                    // Searches downward for the first good row. Rows below are
                                    // still unmodified clones, so the copy takes that row's source
                                    // values.
                                    for (h = 1; h < source.GetLength(0) - iterator; h++)
                                    {
                                        sum = 0;
                                        for (Iterator = 0; Iterator < 64; Iterator++)
                                        {
                                            sum += source[iterator + h, Iterator + BatchStart];
                                        }
                                        //If it is not zero, then fill it with this value!
                                        if (!(System.Math.IEEERemainder(sum, 64) == 0 || sum >= (255 * 64)))
                                        {
                                            for (int i = 0; i < 64; i++)
                                            {

                                                newMatrix[iterator, i + BatchStart] = newMatrix[iterator + h, i + BatchStart];
                                            }
                                            break;
                                        }
                                    }
                                    // The search ran past the last row without finding a good one,
                                    // so the row is filled with _FixingNumber.
                                    if (h >= source.GetLength(0) - iterator)
                                    {
                                        for (int i = 0; i < 64; i++)
                                        {

                                            newMatrix[iterator, i + BatchStart] = _FixingNumber;
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
            }
            if (_consuming)
            {
                previousData.Remove(_source);
            }

            // Dictionary.Add throws if _output already exists.
            previousData.Add(_output, newMatrix);
            GC.Collect();
        }


        /// <summary>
        /// Registers the source texture under the output key as well, with no repair.
        /// </summary>
        public void ApplyFilter(ref Dictionary<string, Microsoft.Xna.Framework.Graphics.Texture2D> previousDataGpu)
        {
            previousDataGpu.Add(_output, previousDataGpu[_source]);
        }

        public void GenerateStructure()
        {

        }
        public void GenerateStructure(int sourceLength, int sourceWidth)
        {

        }
    }
}
