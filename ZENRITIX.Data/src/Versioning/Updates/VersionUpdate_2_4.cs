/*
 * Script (2, 4): calls DisableNulls with 0 on GroupId in Areas, Markers, Measurements and Shapes,
 * then reshapes Group by dropping ParentId and eleven other columns and adding a GroupId of its
 * own.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_2_4 : VersionUpdate
    {
        public override int ApplicationVersion => 2;

        public override int ScriptNumber => 4;

        public override void Apply()
        {
            DisableNulls<int>("Areas", "GroupId", 0);
            DisableNulls<int>("Markers", "GroupId", 0);
            DisableNulls<int>("Measurements", "GroupId", 0);
            // Shapes.GroupId was added in (2, 0) with true as its third argument; this call passes
            // 0 for it, as it does for the other three tables.
            DisableNulls<int>("Shapes", "GroupId", 0);

            DropColumn("Group", "ParentId");

            // Unlike the other AddColumn<int> calls here, this one passes true and two trailing
            // zeros.
            this.AddColumn<int>("Group", "GroupId", true, 0, 0);
            DropColumn("Group", "AreaId");
            DropColumn("Group", "PositionX");
            DropColumn("Group", "PositionY");
            DropColumn("Group", "SizeX");
            DropColumn("Group", "SizeY");
            DropColumn("Group", "Vertices");
            DropColumn("Group", "FixedBounds");
            DropColumn("Group", "ConstrainChildrenToBounds");
            DropColumn("Group", "DataItemId");
            DropColumn("Group", "DataItemType");
            DropColumn("Group", "LockChildren");

            base.Apply();
        }
    }
}
