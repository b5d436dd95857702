using System;
using System.Collections.Generic;

namespace MilaBex.FileFormats.FMTank
{
    /// <summary>
    /// A point of a plate edge (left or right end) used by the plate layout.
    /// </summary>
    [Serializable]
    public class PointLR
    {
        public float X;
        public float Y;

        public PointLR()
        {
        }

        public PointLR(float x, float y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>
    /// The edge of the plates laid so far: a set of horizontal spans from a left to a right point.
    /// AutoPlacePlates lays the next row on the highest span under a plate.
    /// </summary>
    [Serializable]
    public class PointWaveFront
    {
        public List<PointLR> Left = new List<PointLR>();
        public List<PointLR> Right = new List<PointLR>();

        public void Add(PointLR left, PointLR right)
        {
            Left.Add(left);
            Right.Add(right);
        }

        /// <summary>
        /// The highest Y of the spans that overlap x1..x2, or 0 where none does.
        /// </summary>
        public float Max(float x1, float x2)
        {
            float from = Math.Min(x1, x2), to = Math.Max(x1, x2);
            var found = false;
            var max = float.MinValue;
            for (var i = 0; i < Left.Count; i++)
            {
                float spanFrom = Math.Min(Left[i].X, Right[i].X), spanTo = Math.Max(Left[i].X, Right[i].X);
                if (spanTo <= from || spanFrom >= to)
                    continue;
                max = Math.Max(max, Math.Max(Left[i].Y, Right[i].Y));
                found = true;
            }
            return found ? max : 0;
        }
    }
}
