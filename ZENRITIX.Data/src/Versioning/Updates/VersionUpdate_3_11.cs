/*
 * Script (3, 11): creates Prefabs with the columns of the Prefab record; ParentId and PrefabType
 * pass true, matching their int? type there, and Name has size 260.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_3_11 : VersionUpdate
    {
        public override int ApplicationVersion => 3;

        public override int ScriptNumber => 11;

        public override void Apply()
        {
            AddTable("Prefabs");

            this.AddColumn<int>("Prefabs","Id", false, 0);
            this.AddColumn<int>("Prefabs", "ParentId" , true, 0);
            this.AddColumn<string>("Prefabs","Name" , false, "", 260);
            this.AddColumn<int>("Prefabs","ListType" , false, 0);
            this.AddColumn<int>("Prefabs","PrefabType" , true, 0);
            
            base.Apply();
        }
    }
}
