/*
 * Converts each value of the matrix stored under Index into a non-negative intensity. Non-negative
 * values are scaled by 1.1 and negative ones by -2, and the result is clamped to 0–255, so 100
 * becomes 110, -50 becomes 100 and 300 becomes 255. The result is added under Name, which must not
 * already be a key, after the input is removed if Consuming is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MilaBex.SignalProcessing
{
    [Serializable]
    class ABSCutOffFilter : IFilter
    {
        bool Consuming;
        string Index;
        string Name;
        bool PositiveSide;
        double[,] source;
        double[,] data;
        public ABSCutOffFilter(string Index, string Name,bool Consuming,bool isPositiveSide)
        {
            this.Index = Index;
            this.Consuming = Consuming;
            PositiveSide = isPositiveSide;
            this.Name = Name;
        }
        public void ApplyFilter(ref Dictionary<string, double[,]> previousData, int batches)
        {
            source = previousData[Index];
            data = (double[,])source.Clone();

            for (int w = 0; w < source.GetLength(0); w++)
            {
                for (int x = 0; x < source.GetLength(1); x++)
                {
                    data[w, x] = source[w, x] >= 0 ? 1.1 * source[w, x] : -2 * source[w, x];
                    data[w, x] = Math.Min(Math.Max(0, data[w, x]), 255);
                }
            }
            if (Consuming)
                previousData.Remove(Index);
            previousData.Add(Name, data);
            source = null;
            data = null;
            GC.Collect();
        }

        public void GenerateStructure()
        {

        }
        public void GenerateStructure(int sourceLength, int sourceWidth)
        {

        }
    }
}
