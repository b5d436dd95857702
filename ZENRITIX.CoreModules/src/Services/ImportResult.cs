/*
 * Collects what one import run produces: the target inspection and layout, the options used, and
 * the imported scans, layers, scan groups and layout items. The constructor creates every list
 * empty, so importers and AutoTiler can append to them without null checks.
 */
#region

using System.Collections.Generic;
using ZENRITIX.Core.WPF;
using ZENRITIX.Data.EF;

#endregion

namespace ZENRITIX.CoreModules.Services
{
    public class ImportResult
    {
        public Inspection Inspection { get; set; }

        public Layout Layout { get; set; }

        public ImportOptions Options { get; set; }

        public List<Scan> ImportedScans { get; private set; }

        public List<ScanLayer> ScanLayers { get; private set; }

        public List<ScanGroup> ScanGroups { get; private set; }

        /// <summary>
        /// Unlike the other lists, LayoutItems has a public setter, so it can be replaced as a
        /// whole.
        /// </summary>
        public List<ILayoutItem> LayoutItems { get; set; }

        public ImportResult()
        {
            ImportedScans = new List<Scan>();
            ScanLayers = new List<ScanLayer>();
            ScanGroups = new List<ScanGroup>();
            LayoutItems = new List<ILayoutItem>();
        }
    }
}
