/*
 * Lists the local and connected print queues of the local print server once, at construction. It
 * also reads page sizes and imageable-area offsets from a queue's print capabilities.
 */
using System.Collections.ObjectModel;
using System.Printing;
using System.Windows;

namespace ZENRITIX.Core.Printing
{
    public class PrintHelper
    {

        private PrintServer printServer;

        private PrintQueueCollection printQueues;

        public PrintHelper()
        {
            this.printServer = new PrintServer();
            GetPrintQueues();
        }

        private void GetPrintQueues()
        {
            // The queues are fetched only here, so queues added or removed later are not seen by
            // this instance.
            this.printQueues = this.printServer.GetPrintQueues(new EnumeratedPrintQueueTypes[] {
                EnumeratedPrintQueueTypes.Connections, EnumeratedPrintQueueTypes.Local});
        }

        public PrintQueueCollection PrintQueues
        {
            get
            {
                return this.printQueues;
            }
        }

        public ReadOnlyCollection<PageMediaSize> GetAvailablePageSizes(PrintQueue queue)
        {

             return queue.GetPrintCapabilities().PageMediaSizeCapability;
        }

        public Size GetPrinterMargins(PrintQueue queue)
        {
            PageImageableArea area = queue.GetPrintCapabilities().PageImageableArea;
            // Returns the origin of the imageable area, meaning the left and top offsets only; the
            // right and bottom margins are not included.
            return new Size(area.OriginWidth, area.OriginHeight);
        }
    }
}
