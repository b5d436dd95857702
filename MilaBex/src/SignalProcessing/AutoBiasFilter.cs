/*
 * Subtracts a per-column bias from a named data set and stores the result under a new name in the
 * shared dictionary, optionally removing the input. The bias array has to be set before
 * ApplyFilter runs, either through the four-argument constructor or through the public field.
 */
using System;
using System.Collections.Generic;

namespace MilaBex.SignalProcessing
{
    [Serializable]
    public class AutoBiasFilter : IFilter
    {
        /// <summary>
        /// Holds one bias per column; its length must equal the data's second dimension.
        /// </summary>
        public int[] AutoBias;
        private bool consuming;
        private string m;
        private string name;

        public AutoBiasFilter(string m, string name, bool consuming)
        {
            this.m = m;
            this.name = name;
            this.consuming = consuming;
        }

        public AutoBiasFilter(string m, string name, int[] autoBias, bool consuming)
        {
            AutoBias = autoBias;
            this.m = m;
            this.name = name;
            this.consuming = consuming;
        }

        public void ApplyFilter(ref Dictionary<string, double[,]> previousData, int batches)
        {
            // The clone leaves the input array unchanged.
            var data = (double[,]) previousData[m].Clone();
            if (AutoBias == null)
            {
                throw new Exception("auto bias values not set");
            }
            // A length mismatch throws, so each column is guaranteed a bias.
            if (data.GetLength(1) != AutoBias.Length)
            {
                throw new Exception(string.Format("auto bias value length does not match data ({0} != {1})", AutoBias.Length,
                    data.GetLength(1)));
            }
            for (var i = 0; i < data.GetLength(1); i++)
            {
                var bias = AutoBias[i];

                for (var j = 0; j < data.GetLength(0); j++)
                {
                    // Every row of column i loses that column's bias, for example a bias of 3
                    // turns 10 into 7.
                    data[j, i] -= bias;
                }
            }

            if (consuming)
            {
                previousData.Remove(m);
            }
            // Dictionary.Add throws if name is already a key.
            previousData.Add(name, data);
        }

        public void GenerateStructure()
        {
        }

        public void GenerateStructure(int sourceLength, int sourceWidth)
        {
        }
    }
}
