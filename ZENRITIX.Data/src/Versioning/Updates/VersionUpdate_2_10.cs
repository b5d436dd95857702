/*
 * Script (2, 10): creates the Views table with LayoutId, Name, CompositionMode and
 * MeasurementTypeUnits columns, all passing false as the third argument, before base.Apply runs.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_2_10 : VersionUpdate
    {
        public override int ApplicationVersion => 2;

        /// <summary>
        /// As an int, 10 compares greater than 9, even though the text 2_10 sorts before 2_2.
        /// </summary>
        public override int ScriptNumber => 10;

        public override void Apply()
        {
            AddTable("Views");
            this.AddColumn<int>("Views", "LayoutId", false, 0);
            this.AddColumn<string>("Views", "Name", false, "", 200);
            this.AddColumn<int>("Views", "CompositionMode", false, 0);
            this.AddColumn<int>("Views", "MeasurementTypeUnits", false, 0);

            base.Apply();
        }
    }
}
