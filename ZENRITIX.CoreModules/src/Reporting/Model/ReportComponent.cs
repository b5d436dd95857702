/*
 * Exposes a component location's name as a one-row mail-merge record, with tag properties loaded
 * for that location's id as a component.
 */
using ZENRITIX.Data.EF;

namespace ZENRITIX.CoreModules.Reporting.Model
{
    public class ReportComponent : BaseDataSource
    {
        private Location location;

        public ReportComponent(Location location)
            : base("Component", location.Id, Data.Model.ObjectType.Component)
        {
            this.location = location;
        }

        public string Name
        {
            get
            {
                return location.Name;
            }
        }
    }
}
