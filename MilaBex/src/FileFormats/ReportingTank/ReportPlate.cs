using System.IO;

namespace MilaBex.FileFormats.ReportingTank
{
    /// <summary>
    /// A plate prepared for the reporting software, written out as a text file.
    /// </summary>
    public abstract class ReportPlate
    {
        public int Overlap;

        public abstract void ToString(StreamWriter sw);

        /// <summary>
        /// Writes the text to a stream, which is left open.
        /// </summary>
        public void ToString(Stream stream)
        {
            var sw = new StreamWriter(stream);
            ToString(sw);
            sw.Flush();
        }
    }
}
