/*
 * Coarsens a stored dataset into blocks. Each selected batch is tiled into Size by Size blocks
 * starting at its first column, and every cell of a block is set to the block's maximum. Blocks
 * are cut short at the bottom row and at the batch's right edge, so a block never spans two
 * batches. Unselected batches stay 0, as do any columns left over by the integer batch width.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MilaBex.SignalProcessing {
    /// <summary>
    /// This filter will enlarge all voxels in the dataset, by the size given in the size and scale arguments.
    /// for a size of 2, the voxels will have the size 2*2
    /// </summary>
    [Serializable]
    internal class PixelateFilter : IFilter {
        private bool Consuming;
        private string Name;
        private int Size;
        private string SourceName;
        private int WorkOnBatches;

        /// <summary>
        /// Create a new pixelate filter.
        /// </summary>
        /// <param name="SourceName">Name of the dataset in the filter sandbox to apply the filter to</param>
        /// <param name="Consuming">If the original dataset null be removed.</param>
        /// <param name="Name">Name of the dataset in the filter sandbox</param>
        /// <param name="Size">The size of the voxels</param>
        /// <param name="WorkOnBatches">The filter can work on or leave batches alone. Describe which if any of these should be changed.</param>
        public PixelateFilter(string SourceName, bool Consuming, string Name, int Size, int WorkOnBatches) {
            this.SourceName = SourceName;
            this.Name = Name;

            this.Size = Size;
            this.Consuming = Consuming;
            this.WorkOnBatches = WorkOnBatches;
        }

        public void ApplyFilter(ref Dictionary<string, double[,]> previousData, int batches) {
            double[,] source = previousData[SourceName];
            double[,] result = new double[source.GetLength(0), source.GetLength(1)];

            // Integer division: 130 columns in 2 batches gives a width of 65.
            int batch_width = source.GetLength(1) / batches;

            double max = 0;
            for (int k = 0; k < batches; k++) {
                if (((WorkOnBatches >> k) & 1) == 1) {
                    int offset = k * batch_width;
                    // Size must be at least 1, because with 0 the loops never advance.
                    for (int i = 0; i < source.GetLength(0); i += Size) {
                        // With batch_width 5 and Size 2, the column blocks are 0-1, 2-3 and 4 on
                        // its own.
                        for (int j = 0; j < batch_width; j += Size) {
                            // max restarts at 0 for each block, so a block of only negative values
                            // yields 0. The block [3, 7; -2, 5] yields 7 in every cell.
                            max = 0;
                            for (int u = 0; u < Size; u++) {
                                int i_ = i + u;
                                if (i_ < source.GetLength(0)) {
                                    for (int l = 0; l < Size; l++) {
                                        int j_ = j + l;
                                        if (j_ < batch_width) {
                                            max = Math.Max(max, source[i_, j_ + offset]);
                                        }
                                    }
                                }
                            }
                            // The second pass writes the maximum back over the same clipped block.
                            for (int u = 0; u < Size; u++) {
                                int i_ = i + u;
                                if (i_ < source.GetLength(0)) {
                                    for (int l = 0; l < Size; l++) {
                                        int j_ = j + l;
                                        if (j_ < batch_width) {
                                            result[i_, j_ + offset] = max;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Dictionary.Add throws if Name is already a key, which includes the case where Name
            // equals SourceName and Consuming is false.
            if (Consuming) {
                previousData.Remove(SourceName);
            }

            previousData.Add(Name, result);
        }

        public void GenerateStructure() {
        }

        public void GenerateStructure(int sourceLength, int sourceWidth) {
        }
    }
}
