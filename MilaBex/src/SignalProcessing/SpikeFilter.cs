/*
 * Removes isolated spikes from a named grid in the dictionary of grids that all filters share.
 * ApplyFilter picks the source grid and runs ApplySpikeRemoval over it. It stores the result under
 * the filter's name, and can remove the source first. ApplySpikeRemoval slides a small window over
 * the grid, copies the window into an integer grid and passes it to FindSpike. FindSpike compares
 * each cell with the mean of the other cells and calls FixSpike, which overwrites a spike with the
 * average of its four neighbours. All edits happen in place, so later windows read values that
 * were already corrected.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MilaBex.SignalProcessing
{
    [Serializable]
    public class SpikeFilter : IFilter
    {
        private bool Consuming; //removes old data
        private double FillValue; //fill value if Filled is true
        private bool Filled; //if true then Fill value is used
        private int Index; //data set that is to be filtered
        private string Name; //name of the data set that is resulting
        private double Threshold; //threshold for what is a spike
        /// <summary>
        /// Short form: passes Filled as false and FillValue as 0 to the full constructor.
        /// </summary>
        public SpikeFilter(int Index, string Name, bool Consuming, int Dx, int Dy, double Threshold)
            : this(Index, Name, Consuming, Dx, Dy, Threshold, false, 0)
        {
           
        }
        private int Dx = 1;
        private int Dy = 1;
        public SpikeFilter(int Index, string Name, bool Consuming, int Dx, int Dy,
            double Threshold, bool Filled,
            double FillValue)
        {
            this.Name = Name;
            this.Index = Index;

            this.Dx = Dx;
            this.Dy = Dy;

            this.Threshold = Threshold;
            this.Filled = Filled;
            this.FillValue = FillValue;
            this.Consuming = Consuming;
        }
        #region filter interface members
        public void ApplyFilter(ref Dictionary<string, double[,]> previousData, int batches)
        {
            // The source is the entry at the position StoredDataIndexer.GetIndex returns, in the
            // dictionary's enumeration order. The key removed below comes from GetKey for the same
            // Index.
            var dataSource = previousData.ElementAt(StoredDataIndexer.GetIndex(Index, ref previousData)).Value;
            double[,] filteredData;
            // The grid is changed in place and the same array is returned. Without Consuming, the
            // source key and Name therefore both refer to the corrected array. Dx gives the
            // window's width in columns and Dy its height in rows.
            filteredData = ApplySpikeRemoval(dataSource, Dx, Dy);
            if (Consuming)
            {
                previousData.Remove(StoredDataIndexer.GetKey(Index, ref previousData));
            }
            // Dictionary.Add throws if Name already exists, unless Name was the source key that
            // was just removed.
            previousData.Add(Name, filteredData);
        }

        #endregion

        public double[,] ApplySpikeRemoval(double[,] dataSource, int gridWidth, int gridHeight)
        {

            // Reused for every window. Values are cast to int, so fractions are dropped before the
            // spike test.
            int[,] grid = new int[gridWidth, gridHeight];

            // Stops early enough to keep the window inside the grid: with 10 rows and height 3, y
            // runs from 0 to 7.
            for (int y = 0; y < dataSource.GetLength(0) - (gridHeight - 1); y++)
            {
                for (int x = 0; x < dataSource.GetLength(1) - (gridWidth - 1); x++)
                {
                    //inside loop
                    for (int yy = 0; yy < grid.GetLength(1); yy++)
                    {
                        for (int xx = 0; xx < grid.GetLength(0); xx++)
                        {
                            grid[xx, yy] = (int)dataSource[y + yy, x + xx];
                        }
                    }
                    // The point carries the row in X and the column in Y. FixSpike writes straight
                    // into dataSource, so the windows after this one read corrected values.
                    FindSpike(grid, (float)Threshold, ref dataSource, new System.Drawing.Point(y,x));
                }
            }
            return dataSource;
        }
        public void FindSpike(int[,] grid, float threshold, ref double[,] dataSource, System.Drawing.Point dataLoc)
        {
            int mean = 0;
            System.Drawing.Point point = new System.Drawing.Point(0, 0);
            // One pass per grid cell. point walks the cells, stepping X across the width and
            // wrapping to the next Y.
            for (int i = 0; i < grid.GetLength(0) * grid.GetLength(1); i++)
            {
                for (int x = 0; x < grid.GetLength(0); x++)
                {
                    for (int y = 0; y < grid.GetLength(1); y++)
                    {
                        mean += grid[x, y];
                    }
                }
                // Mean of the other cells in integer arithmetic. For values 10, 10, 40 tested at
                // the 40 with threshold 1.1: (60 - 40) / 2 = 10, and 10 × 1.1 = 11 < 40, so the 40
                // counts as a spike.
                mean -= grid[point.X, point.Y];
                mean /= grid.GetLength(0) * grid.GetLength(1) - 1;

                // The bounds keep the target at least one cell away from every edge, so FixSpike's
                // neighbours at ±1 stay inside the array.
                if ((mean * threshold) < grid[ point.X, point.Y] && 
                    dataLoc.X + point.Y > 0 &&
                    dataLoc.X + point.Y < dataSource.GetLength(0) - 2 &&
                    dataLoc.Y + point.X > 0 &&
                    dataLoc.Y + point.X < dataSource.GetLength(1) - 2)
                {
                    dataSource = FixSpike(dataLoc.Y + point.X, dataLoc.X + point.Y, dataSource);
                }

                mean = 0;
                point.X = point.X + 1;
                if (point.X == grid.GetLength(0))
                {
                    point = new System.Drawing.Point(0, point.Y + 1);
                }
            }
        }

        /// <summary>
        /// Overwrites the cell at row y, column x with the mean of its four direct neighbours; for
        /// example, 2, 4, 6 and 8 give 5. The caller must keep both indices at least one away from
        /// the edges.
        /// </summary>
        public double[,] FixSpike(int x, int y, double[,] dataSource)
        {
            dataSource[y, x] = (dataSource[y - 1, x] +
                                dataSource[y + 1, x] +
                                (dataSource[y, x - 1] +
                                 dataSource[y, x + 1])) / 4.0;
            return dataSource;
        }


        public void GenerateStructure()
        {
        }

        #region IFilter Members


        public void GenerateStructure(int sourceLength, int sourceWidth)
        {
        }

        #endregion
    }
}
