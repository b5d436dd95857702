/*
 * Stores a gate diagram string, keyed to a scan, a view and a view layer by id.
 */
namespace ZENRITIX.Data.EF
{
    public class GateConfiguration
    {
        public int Id { get; set; }

        public int ScanId { get; set; }

        public int ViewId { get; set; }

        public int ViewLayerId { get; set; }

        public string GateDiagram { get; set; }
    }
}
