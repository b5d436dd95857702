/*
 * Schema script (2, 0): creates the Shapes table and adds its columns for layout, prefab, group,
 * position, rotation, scale, z-order and XAML text, then calls base.Apply.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_2_0 : VersionUpdate
    {
        public override int ApplicationVersion => 2;

        public override int ScriptNumber => 0;

        public override void Apply()
        {
            // The table has to exist before the AddColumn calls below add to it.
            AddTable("Shapes");

            this.AddColumn<int>("Shapes", "LayoutId", false, 0);
            // PrefabId and GroupId pass true as the third argument, unlike the other columns here.
            this.AddColumn<int>("Shapes", "PrefabId", true, 0);
            this.AddColumn<int>("Shapes", "GroupId", true, 0);
            this.AddColumn<double>("Shapes", "PositionX", false, 0);
            this.AddColumn<double>("Shapes", "PositionY", false, 0);
            this.AddColumn<double>("Shapes", "Rotation", false, 0);
            this.AddColumn<double>("Shapes", "ScaleX", false, 0);
            this.AddColumn<double>("Shapes", "ScaleY", false, 0);

            this.AddColumn<int>("Shapes", "ZIndex", false, 0);
            this.AddColumn<string>("Shapes", "XAML", true, "", 0);


            base.Apply();
        }
    }
}
