using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace MilaBex.SignalProcessing
{
    /// <summary>
    /// Positional access to the filter store: index 0 is the first entry added, a negative index
    /// counts from the end (-1 is the last entry).
    /// </summary>
    public static class StoredDataIndexer
    {
        public static int GetIndex<T>(int index, ref Dictionary<string, T> storedData)
        {
            return index < 0 ? storedData.Count + index : index;
        }

        public static string GetKey(int index, ref Dictionary<string, double[,]> storedData)
        {
            return storedData.ElementAt(GetIndex(index, ref storedData)).Key;
        }

        public static T GetValue<T>(int index, ref Dictionary<string, T> storedData)
        {
            return storedData.ElementAt(GetIndex(index, ref storedData)).Value;
        }

        /// <summary>
        /// Marks the region of positive cells that holds (row, col), four-connected and kept
        /// between minCol and maxCol, with id (a negative number, so a cell is marked once), and
        /// adds its cells to points[id] as Point(column, row).
        /// </summary>
        public static void FloodFill(ref double[,] data, ref Dictionary<int, List<Point>> points, int row, int col, int id, int minCol, int maxCol)
        {
            List<Point> region;
            if (!points.TryGetValue(id, out region))
                points[id] = region = new List<Point>();

            var stack = new Stack<Point>();
            stack.Push(new Point(col, row));
            while (stack.Count > 0)
            {
                var p = stack.Pop();
                if (p.Y < 0 || p.Y >= data.GetLength(0) || p.X < minCol || p.X > maxCol || p.X >= data.GetLength(1))
                    continue;
                if (data[p.Y, p.X] <= 0)
                    continue;
                data[p.Y, p.X] = id;
                region.Add(p);
                stack.Push(new Point(p.X + 1, p.Y));
                stack.Push(new Point(p.X - 1, p.Y));
                stack.Push(new Point(p.X, p.Y + 1));
                stack.Push(new Point(p.X, p.Y - 1));
            }
        }
    }
}
