/*
 * Script 1.2 creates the DocumentFolders and Documents tables, each with non-null parent id,
 * parent type and name columns, adds a nullable AScanId string to Scans, and records itself.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_1_2 : VersionUpdate
    {
        public override int ApplicationVersion
        {
            get { return 1; }
        }

        public override int ScriptNumber
        {
            get { return 2; }
        }

        public override void Apply()
        {
            AddTable("DocumentFolders");
            AddColumn("DocumentFolders", "ParentId", false, 0);
            AddColumn("DocumentFolders", "ParentType", false, 0);
            AddColumn("DocumentFolders", "Name", false, "", 200);

            AddTable("Documents");
            AddColumn("Documents", "ParentId", false, 0);
            AddColumn("Documents", "ParentType", false, 0);
            AddColumn("Documents", "Name", false, "", 200);
            AddColumn("Documents", "FileId", false, "", 100);

            AddColumn("Scans", "AScanId", true, "", 100);

            // Drops the __MigrationHistory table, the table in which Entity Framework code-first
            // migrations record their history.
            DropTable("__MigrationHistory");

            base.Apply();
        }
    }
}
