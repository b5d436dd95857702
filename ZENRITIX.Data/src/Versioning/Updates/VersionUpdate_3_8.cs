/*
 * Script (3, 8): creates Modifications with columns for start and end points, group, layout,
 * creator, creation date, z-order, label colour, notes, name and view, then calls base.Apply.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_3_8 : VersionUpdate
    {
        public override int ApplicationVersion => 3;

        public override int ScriptNumber => 8;

        public override void Apply()
        {
            AddTable("Modifications");

            this.AddColumn<int>("Modifications", "Id", false, 0);
            this.AddColumn<double>("Modifications", "StartX", false, 0);
            this.AddColumn<double>("Modifications", "StartY", false, 0);
            this.AddColumn<double>("Modifications", "EndX" , false, 0);
            this.AddColumn<double>("Modifications", "EndY" , false, 0);
            this.AddColumn<int>("Modifications", "GroupId" , false, 0);
            this.AddColumn<int>("Modifications", "LayoutId" , false, 0);
            // CreatedBy and CreatedDate are the only columns here that pass true; CreatedDate
            // defaults to default(DateTime).
            this.AddColumn<int>("Modifications", "CreatedBy", true, 0);
            this.AddColumn<System.DateTime> ("Modifications", "CreatedDate", true, default(System.DateTime));
            this.AddColumn<int>("Modifications", "ZIndex" , false, 0);
            // LabelColour defaults to the string #FFFFFF, unlike the null default that
            // Areas.LabelColour got in (3, 6).
            this.AddColumn<string>("Modifications", "LabelColour" , false, "#FFFFFF",20);
            this.AddColumn<string>("Modifications","Notes" , false, "" , 4000);
            this.AddColumn<string>("Modifications", "Name" , false, "", 200);
            this.AddColumn<int>("Modifications", "ViewId" , false, 0);
            base.Apply();
        }
    }
}
