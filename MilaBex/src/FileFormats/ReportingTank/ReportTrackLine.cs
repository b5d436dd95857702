/*
 * One data line: a position along the scan axis and its byte readings, ordered by position and
 * printed as a tab-separated row.
 */
using System;
using System.IO;

namespace MilaBex.FileFormats.ReportingTank
{
    public class ReportTrackLine : IComparable
    {
        public int Position;
        public byte[] Data;

        public ReportTrackLine()
        {
        }

        public ReportTrackLine(int position, byte[] data)
        {
            Position = position;
            Data = data;
        }

        /// <summary>
        /// Anything that is not a ReportTrackLine, including null, compares as smaller, returning
        /// -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            var o = obj as ReportTrackLine;

            if (obj == null || o == null)
            {
                return -1;
            }

            return Position.CompareTo(o.Position);
        }

        public override string ToString()
        {
            var outputString = string.Format("{0}\t| ", Position);
            // Each byte is padded to three digits, so 7 prints as " 007". Data must not be null,
            // yet the parameterless constructor leaves it null.
            for (int i = 0; i < Data.Length; i++)
            {
                outputString += string.Format(" {0:000}", Data[i]);
            }
            return outputString;
        }

        internal void ToString(StreamWriter sw)
        {
            sw.Write(Position);

            sw.Write("\t| ");
            for (int i = 0; i < Data.Length; i++)
            {
                sw.Write(String.Format(" {0:000}", Data[i]));
            }
            sw.WriteLine();
        }
    }
}
