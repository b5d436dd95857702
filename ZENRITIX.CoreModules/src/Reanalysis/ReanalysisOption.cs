/*
 * Pairs a reanalysis option type with a display name.
 */
using ZENRITIX.Data.Model;

namespace ZENRITIX.CoreModules.Reanalysis
{
    public class ReanalysisOption
    {
        public ReanalysisOptionType ReanalysisOptionType { get; set; }
        public string Name { get; set; }
    }
}
