/*
 * Presents an inspection as a one-row mail-merge record with its name, start date, asset and
 * Layouts table. Constructing it loads tags for the inspection and, through the new ReportAsset,
 * tags for the asset as well.
 */
using ZENRITIX.Data.EF;
using Inspection = ZENRITIX.Data.EF.Inspection;

namespace ZENRITIX.CoreModules.Reporting.Model
{
    public class ReportInspection : BaseDataSource
    {
        private ReportAsset asset;
        private Inspection inspection;

        public ReportAsset Asset
        {
            get
            {
                return asset;
            }
        }

        public ItemList<ReportLayout> Layouts { get; } = new ItemList<ReportLayout>("Layouts");

        public ReportInspection(Inspection inspection, Location asset)
            : base("Inspection", inspection.Id, Data.Model.ObjectType.Inspection)
        {
            this.inspection = inspection;
            this.asset = new ReportAsset(asset);
        }

        /// <summary>
        /// Replacing the entity changes what Name and StartDate return, but not the asset or the
        /// tags loaded at construction.
        /// </summary>
        internal Inspection Inspection
        {
            get
            {
                return inspection;
            }

            set
            {
                inspection = value;
            }
        }

        public string Name
        {
            get
            {
                return inspection.Name;
            }
        }

        public string StartDate
        {
            get
            {
                // A missing start date gives an empty string; otherwise the date is formatted with
                // the current culture's short date pattern.
                if (inspection.StartDate == null)
                {
                    return "";
                }

                return inspection.StartDate.Value.ToShortDateString();
            }
        }
    }
}
