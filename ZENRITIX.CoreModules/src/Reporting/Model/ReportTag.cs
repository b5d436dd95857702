/*
 * A name and value pair read as a one-row record; its own TagProperties list stays empty.
 */
namespace ZENRITIX.CoreModules.Reporting.Model
{
    public class ReportTag : BaseDataSource
    {
        public ReportTag()
            : base("Tag")
        {
        }

        public string Name { get; set; }
        public string Value { get; set; }
    }
}
