/*
 * Writes one stored two-dimensional array of doubles to a text file, one array row per line with
 * comma-separated values, after a first line of "# " and the file name. With the string
 * constructor the array is looked up by key; with the integer constructor it is found by position
 * through StoredDataIndexer.GetIndex. The dictionary is read but never changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Globalization;

namespace MilaBex.SignalProcessing
{
    [Serializable]
    internal class CSVOutputFilter : IFilter
    {
        private string FileName;
        private int Index;
        private string Name;

        /// <summary>
        /// Only the position is kept; Path becomes the file name with ".csv" appended.
        /// </summary>
        public CSVOutputFilter(int Index, string Path)
        {
            this.Index = Index;
            this.Name = null;
            this.FileName = string.Format("{0}.csv", Path);
        }

        /// <summary>
        /// The one string is used both as the dictionary key and as the file's base name.
        /// </summary>
        public CSVOutputFilter(string Index)
        {
            this.Name = Index;
            this.FileName = string.Format("{0}.csv", Index);
        }

        public void ApplyFilter(ref Dictionary<string, double[,]> previousData, int batches)
        {

            // Name is null only after the integer constructor, so a null Name selects lookup by
            // position.
            double[,] numArray = (this.Name == null) ? previousData.ElementAt(StoredDataIndexer.GetIndex(this.Index, ref previousData)).Value : previousData[this.Name];
            // The StreamWriter(string) constructor replaces any existing file of that name.
            StreamWriter writer = new StreamWriter(this.FileName);
            try
            {
                writer.WriteLine("# " + this.FileName);
                for (int i = 0; i < numArray.GetLength(0); i++)
                {
                    int index = 0;
                    while (index < (numArray.GetLength(1) - 1))
                    {
                        // Numbers use the invariant culture, so the decimal separator never
                        // clashes with the field separator.
                        writer.Write(string.Format(CultureInfo.InvariantCulture, "{0},", numArray[i, index]));
                        index++;
                    }
                    // The last value of each row gets no trailing comma and ends the line.
                    writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}", numArray[i, index]));
                }
            }
            finally
            {
                if (writer != null)
                {
                    writer.Dispose();
                }
            }
        }

        public void GenerateStructure()
        {
        }

        public void GenerateStructure(int sourceLength, int sourceWidth)
        {
        }
    }
}
