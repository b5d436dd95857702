/*
 * Script (2, 3): adds a GroupId int column to ScanLayoutInfo, then drops sixteen columns,
 * TransformM11 through TransformM44, from ScanLayoutInfo and the same sixteen from Group, and
 * finally calls base.Apply.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_2_3 : VersionUpdate
    {
        public override int ApplicationVersion => 2;

        public override int ScriptNumber => 3;

        public override void Apply()
        {
            // GroupId is added first, passing false and 0; the drops below touch only other
            // columns.
            this.AddColumn<int>("ScanLayoutInfo", "GroupId", false, 0);

            // The sixteen names index rows 1 to 4 and columns 1 to 4 (M11, M12, up to M44), with
            // one DropColumn call for each.
            DropColumn("ScanLayoutInfo", "TransformM11");
            DropColumn("ScanLayoutInfo", "TransformM12");
            DropColumn("ScanLayoutInfo", "TransformM13");
            DropColumn("ScanLayoutInfo", "TransformM14");
            DropColumn("ScanLayoutInfo", "TransformM21");
            DropColumn("ScanLayoutInfo", "TransformM22");
            DropColumn("ScanLayoutInfo", "TransformM23");
            DropColumn("ScanLayoutInfo", "TransformM24");
            DropColumn("ScanLayoutInfo", "TransformM31");
            DropColumn("ScanLayoutInfo", "TransformM32");
            DropColumn("ScanLayoutInfo", "TransformM33");
            DropColumn("ScanLayoutInfo", "TransformM34");
            DropColumn("ScanLayoutInfo", "TransformM41");
            DropColumn("ScanLayoutInfo", "TransformM42");
            DropColumn("ScanLayoutInfo", "TransformM43");
            DropColumn("ScanLayoutInfo", "TransformM44");

            // The Group table loses the same sixteen columns; this table is named Group, singular,
            // here as in (2, 4) and (2, 5).
            DropColumn("Group", "TransformM11");
            DropColumn("Group", "TransformM12");
            DropColumn("Group", "TransformM13");
            DropColumn("Group", "TransformM14");
            DropColumn("Group", "TransformM21");
            DropColumn("Group", "TransformM22");
            DropColumn("Group", "TransformM23");
            DropColumn("Group", "TransformM24");
            DropColumn("Group", "TransformM31");
            DropColumn("Group", "TransformM32");
            DropColumn("Group", "TransformM33");
            DropColumn("Group", "TransformM34");
            DropColumn("Group", "TransformM41");
            DropColumn("Group", "TransformM42");
            DropColumn("Group", "TransformM43");
            DropColumn("Group", "TransformM44");

            base.Apply();
        }
    }
}
