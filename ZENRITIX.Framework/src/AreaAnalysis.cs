/*
 * Abstract analysis whose subclasses produce a report section through Generate.
 */
namespace ZENRITIX.Framework
{
    public abstract class AreaAnalysis
    {
        public abstract ReportSection Generate();
    }
}
