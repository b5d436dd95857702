/*
 * Holds a two-dimensional grid of value-type samples with indexed reads and writes, its sizes and
 * a clone of the whole grid.
 */
using System.Drawing;

namespace Milabex.DSP
{
    public class SignalBuffer2D<T>  where T:struct 
    {
        protected T[,] internalData;

        public T this[int x,int y]
        {
            get
            {
                return internalData[x, y];
            }
            set
            {
                internalData[x, y] = value;
            }
        }



        public SignalBuffer2D(T[,] sourceData)
        {
            // The array is kept by reference, so writes through the indexer also change the
            // caller's array.
            internalData = sourceData;
        }

        public SignalBuffer2D(int x ,int y)
        {
            internalData = new T[x, y];
        }

        /// <summary>
        /// Counts every cell, e.g. a 4 by 3 buffer gives 12.
        /// </summary>
        public int Length { get { return internalData.Length; }}

        public int GetLength(int dimension)
        {
            return internalData.GetLength(dimension); 
        }

        public SignalBuffer2D<T> Clone()
        {
            return new SignalBuffer2D<T>((T[,])internalData.Clone());
        }

        public SignalBuffer2D<T> Copy(Rectangle sourceArea)
        {
            return null;
        }

    }
}
