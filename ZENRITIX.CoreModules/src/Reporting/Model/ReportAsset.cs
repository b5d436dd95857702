/*
 * Exposes an asset location's name as a one-row mail-merge record, with tag properties loaded for
 * that location's id as an asset.
 */
using ZENRITIX.Data.EF;

namespace ZENRITIX.CoreModules.Reporting.Model
{
    public class ReportAsset : BaseDataSource
    {
        private Location location;

        public ReportAsset(Location location)
            : base("Asset", location.Id, Data.Model.ObjectType.Asset)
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
