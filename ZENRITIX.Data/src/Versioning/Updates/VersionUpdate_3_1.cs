/*
 * Script (3, 1): creates GateConfigurations, linking a ViewId and a ViewLayerId to a GateDiagram
 * string of size 4000, the largest size in these scripts alongside Modifications.Notes.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_3_1 : VersionUpdate
    {
        public override int ApplicationVersion => 3;

        public override int ScriptNumber => 1;

        public override void Apply()
        {
            AddTable("GateConfigurations");
            this.AddColumn<int>("GateConfigurations", "Id", false,0);
            this.AddColumn<int>("GateConfigurations", "ViewId", false,0);
            this.AddColumn<int>("GateConfigurations", "ViewLayerId", false, 0);
            this.AddColumn<string>("GateConfigurations", "GateDiagram", false, "", 4000);
            base.Apply();
        }
    }
}
