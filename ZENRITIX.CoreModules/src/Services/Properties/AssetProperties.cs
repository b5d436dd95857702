/*
 * Wraps a location as an asset item with no layout manager, passing the location's Id as the item
 * id and exposing only its read-only name.
 */
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;

namespace ZENRITIX.CoreModules.Services.Properties
{
    public class AssetProperties : BaseItemProperties
    {
        Location location;

        public AssetProperties(Location location)
            : base(location, location.Id, ObjectType.Asset, null)
        {
            this.location = location;
        }

        public string Name => location.Name;
    }
}
