/*
 * A single named value with its unit, exposed as a one-row mail-merge record; Unit is an alias of
 * UnitName and no tags are loaded.
 */
namespace ZENRITIX.CoreModules.Reporting.Model
{
    public class ReportAScanMeasurement : BaseDataSource
    {
        public string Name { get; private set; }
        public double Value { get; private set; }
        public string UnitName { get; private set; }
        public string Unit { get { return UnitName; } }

        public ReportAScanMeasurement(string name, double value, string unitName) : base("Measurement")
        {
            Name = name;
            Value = value;
            UnitName = unitName;
        }
    }
}
