/*
 * Script 1.1 extends AttributeTags, Group, Measurements and ScanLayoutInfo, then records itself as
 * applied. The generic column type of each call is inferred from its default value argument.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_1_1 : VersionUpdate
    {
        public override int ApplicationVersion
        {
            get { return 1; }
        }

        public override int ScriptNumber
        {
            get { return 1; }
        }

        public override void Apply()
        {
            // Defaults of 0 make these int columns and false makes a bool column; DicondeId is the
            // only nullable one in this block.
            AddColumn("AttributeTags", "ParentType", false, 0);
            AddColumn("AttributeTags", "DataType", false, 0);
            AddColumn("AttributeTags", "DicondeId", true, 0);
            AddColumn("AttributeTags", "TagGroup", false, 0);
            AddColumn("AttributeTags", "ReadOnly", false, false);
            // Tag becomes a non-null string of at most 100 characters, with an empty-string
            // default.
            AlterColumn("AttributeTags", "Tag", false, "", 100);
            AlterColumn("AttributeTags", "ParentId", false, 0);
            DropColumn("AttributeTags", "LocationType");

            // Sixteen non-null float columns, TransformM11 to TransformM44, indexed by row and
            // column from 1 to 4, all defaulting to 0.
            AddColumn("Group", "TransformM11", false, 0f);
            AddColumn("Group", "TransformM12", false, 0f);
            AddColumn("Group", "TransformM13", false, 0f);
            AddColumn("Group", "TransformM14", false, 0f);

            AddColumn("Group", "TransformM21", false, 0f);
            AddColumn("Group", "TransformM22", false, 0f);
            AddColumn("Group", "TransformM23", false, 0f);
            AddColumn("Group", "TransformM24", false, 0f);

            AddColumn("Group", "TransformM31", false, 0f);
            AddColumn("Group", "TransformM32", false, 0f);
            AddColumn("Group", "TransformM33", false, 0f);
            AddColumn("Group", "TransformM34", false, 0f);

            AddColumn("Group", "TransformM41", false, 0f);
            AddColumn("Group", "TransformM42", false, 0f);
            AddColumn("Group", "TransformM43", false, 0f);
            AddColumn("Group", "TransformM44", false, 0f);

            // Nullable notes text capped at 4000 characters.
            AddColumn("Measurements", "Notes", true, "", 4000);

            // GroupId is added as a non-null int with default 0.
            AddColumn("ScanLayoutInfo", "GroupId", false, 0);

            // ScanLayoutInfo gets the same sixteen float transform columns as Group.
            AddColumn("ScanLayoutInfo", "TransformM11", false, 0f);
            AddColumn("ScanLayoutInfo", "TransformM12", false, 0f);
            AddColumn("ScanLayoutInfo", "TransformM13", false, 0f);
            AddColumn("ScanLayoutInfo", "TransformM14", false, 0f);
            AddColumn("ScanLayoutInfo", "TransformM21", false, 0f);
            AddColumn("ScanLayoutInfo", "TransformM22", false, 0f);
            AddColumn("ScanLayoutInfo", "TransformM23", false, 0f);
            AddColumn("ScanLayoutInfo", "TransformM24", false, 0f);
            AddColumn("ScanLayoutInfo", "TransformM31", false, 0f);
            AddColumn("ScanLayoutInfo", "TransformM32", false, 0f);
            AddColumn("ScanLayoutInfo", "TransformM33", false, 0f);
            AddColumn("ScanLayoutInfo", "TransformM34", false, 0f);
            AddColumn("ScanLayoutInfo", "TransformM41", false, 0f);
            AddColumn("ScanLayoutInfo", "TransformM42", false, 0f);
            AddColumn("ScanLayoutInfo", "TransformM43", false, 0f);
            AddColumn("ScanLayoutInfo", "TransformM44", false, 0f);

            // Runs last, so the 1.1 version row is written only if every schema call above
            // returned without throwing.
            base.Apply();
        }
    }
}
