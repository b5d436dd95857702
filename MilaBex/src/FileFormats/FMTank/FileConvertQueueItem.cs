/*
 * Pairs a ReportPlate with a file name as a single item; the constructor only stores the two
 * values.
 */
using MilaBex.FileFormats.ReportingTank;

namespace MilaBex.FileFormats.FMTank
{
    public class FileConvertQueueItem
    {
        public ReportPlate Plate;
        public string FileName;

        public FileConvertQueueItem(ReportPlate plate, string fileName)
        {
            Plate = plate;
            FileName = fileName;
        }
    }
}
