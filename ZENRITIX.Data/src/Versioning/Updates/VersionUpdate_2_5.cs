/*
 * Script (2, 5): drops FM3DPlate, FM3DTank and FM3DTrack, creates Plates and Tracks, and adds
 * PrimaryEntityId and PrimaryEntityType to Group before calling base.Apply. Each AddTable call
 * comes before the AddColumn calls for its table, and that order should stay when lines are moved.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_2_5 : VersionUpdate
    {
        public override int ApplicationVersion => 2;

        public override int ScriptNumber => 5;

        public override void Apply()
        {
            DropTable("FM3DPlate");
            DropTable("FM3DTank");
            DropTable("FM3DTrack");

            AddTable("Plates");

            // Plates gets an explicit Id int column, passing false and 0, as Tracks, Segments and
            // PatchPlates also do.
            this.AddColumn<int>("Plates", "Id", false, 0);
            this.AddColumn<int>("Plates", "LayoutId", false, 0);
            this.AddColumn<string>("Plates", "Name", true, "", 200);
            this.AddColumn<int>("Plates", "PlateType", false, 0);
            this.AddColumn<int>("Plates", "MaterialType", false, 0);
            this.AddColumn<int>("Plates", "PlateReference", false, 0);
            this.AddColumn<int>("Plates", "PlateOrientation", false, 0);

            this.AddColumn<double>("Plates", "NominalThickness", false, 0);

            // Coating columns come in inner and outer pairs: two int types and two double
            // thicknesses, all defaulting to 0.
            this.AddColumn<int>("Plates", "InnerCoatingType", false, 0);
            this.AddColumn<int>("Plates", "OuterCoatingType", false, 0);
            this.AddColumn<double>("Plates", "InnerCoatingThickness", false, 0);
            this.AddColumn<double>("Plates", "OuterCoatingThickness", false, 0);

            // Rectangular plate columns hold a row, a column and an X/Y size; annular plate
            // columns hold an int number and four doubles.
            this.AddColumn<int>("Plates", "RectangularPlateRow", false, 0);
            this.AddColumn<int>("Plates", "RectangularPlateColumn", false, 0);
            this.AddColumn<double>("Plates", "RectangularPlateSizeX", false, 0);
            this.AddColumn<double>("Plates", "RectangularPlateSizeY", false, 0);
            this.AddColumn<int>("Plates", "AnnularPlateNumber", false, 0);
            this.AddColumn<double>("Plates", "AnnularPlateAnnularLength", false, 0);
            this.AddColumn<double>("Plates", "AnnularPlateBaseLength", false, 0);
            this.AddColumn<double>("Plates", "AnnularPlateLength", false, 0);
            this.AddColumn<double>("Plates", "AnnularPlateWidth", false, 0);

            this.AddColumn<double>("Plates", "PositionX", false, 0);
            this.AddColumn<double>("Plates", "PositionY", false, 0);
            this.AddColumn<double>("Plates", "Rotation", false, 0);
            this.AddColumn<int>("Plates", "GroupId", false, 0);
            this.AddColumn<int>("Plates", "ZIndex", false, 0);

            // These are spelled FillColor and StrokeColor, while Shapes uses FillColour and
            // StrokeColour, so a name taken from Shapes will not match these columns.
            this.AddColumn<string>("Plates", "FillColor", true, null, 20);
            this.AddColumn<string>("Plates", "StrokeColor", true, null, 20);
            // StrokeWidth defaults to 0 here, against 1.0 for Shapes.
            this.AddColumn<double>("Plates", "StrokeWidth", false, 0);
            this.AddColumn<bool>("Plates", "StrokeScaling", false, false);
            this.AddColumn<bool>("Plates", "IsClosedPath", false, false);

            AddTable("Tracks");
            this.AddColumn<int>("Tracks", "Id", false, 0);
            this.AddColumn<int>("Tracks", "LayoutId", false, 0);
            this.AddColumn<int>("Tracks", "GroupId", false, 0);
            this.AddColumn<int>("Tracks", "ZIndex", false, 0);
            this.AddColumn<string>("Tracks", "Name", true, "", 200);
            this.AddColumn<double>("Tracks", "PositionX", false, 0);
            this.AddColumn<double>("Tracks", "PositionY", false, 0);
            this.AddColumn<double>("Tracks", "EndX", false, 0);
            this.AddColumn<double>("Tracks", "EndY", false, 0);
            this.AddColumn<double>("Tracks", "Width", false, 0);

            // Group already exists, so these two columns are added without an AddTable call.
            this.AddColumn<int>("Group", "PrimaryEntityId", false, 0);
            this.AddColumn<int>("Group", "PrimaryEntityType", false, 0);
            base.Apply();
        }
    }
}
