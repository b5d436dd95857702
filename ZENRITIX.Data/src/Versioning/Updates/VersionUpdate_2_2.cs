/*
 * Script (2, 2): adds drawing style columns to Shapes: fill and stroke colour strings of size 20
 * that pass true with null defaults, a stroke width defaulting to 1.0, and two bool flags
 * defaulting to false.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_2_2 : VersionUpdate
    {
        public override int ApplicationVersion => 2;

        public override int ScriptNumber => 2;

        public override void Apply()
        {
            this.AddColumn<string>("Shapes","FillColour", true, null, 20);
            this.AddColumn<string>("Shapes", "StrokeColour", true, null, 20);
            this.AddColumn<double>("Shapes", "StrokeWidth" , false, 1.0);
            this.AddColumn<bool>("Shapes", "StrokeScaling" , false, false);
            this.AddColumn<bool>("Shapes", "IsClosedPath" , false, false);
            base.Apply();
        }
    }
}
