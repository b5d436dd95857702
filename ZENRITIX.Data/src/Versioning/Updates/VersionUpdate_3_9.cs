/*
 * Script (3, 9): extends the Modifications table from (3, 8) with Intensity, Offset, MaskType,
 * ModificationType and a CustomMaskPath string of size 200.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_3_9 : VersionUpdate
    {
        public override int ApplicationVersion => 3;

        public override int ScriptNumber => 9;

        public override void Apply()
        {
            // Intensity is the only column here with a default other than 0 or an empty string:
            // 0.5.
            this.AddColumn<double>("Modifications", "Intensity", false, 0.5);
            this.AddColumn<double>("Modifications", "Offset", false, 0);
            this.AddColumn<int>("Modifications", "MaskType", false, 0);
            this.AddColumn<int>("Modifications", "ModificationType", false, 0);
            this.AddColumn<string>("Modifications", "CustomMaskPath", false, "", 200);

            base.Apply();
        }
    }
}
