/*
 * Exposes a location to scripts: its id, type and name, and creating child locations or assets
 * under it. Both creation methods first ask the controller whether a location with that name
 * already exists under this one. Only if none exists do they add a new Location with this location
 * as parent; otherwise they throw a FrameworkException. Child locations and assets are the same
 * entity type and differ only in the Type value given, 3 or 4.
 */
using ZENRITIX.Core.Scripting;
using ZENRITIX.Core.Scripting.Facades;
using System;

namespace ZENRITIX.CoreModules.Scripting.Facades
{
    public class LocationScriptFacade : ILocationScriptFacade
    {
        private Data.EF.Location location;

        public LocationScriptFacade(Data.EF.Location location)
        {
            this.location = location;
        }

        public int Id
        {
            get
            {
                return this.location.Id;
            }
        }

        public int ObjectType
        {
            get
            {
                return this.location.Type;
            }
        }

        public string Name
        {
            get
            {
                return this.location.Name;
            }
            set
            {
                using (var controller = new Data.Controllers.LocationController())
                {
                    this.location.Name = value;
                    controller.UpdateLocation(this.location);
                }
            }
        }

        public ILocationScriptFacade CreateLocation(string name)
        {
            using (var controller = new Data.Controllers.LocationController())
            {
                // GetLocation is asked by parent and name alone, so a name must be unique among
                // all children of this location, whether locations or assets.
                if (controller.GetLocation(this.location, name) == null)
                {
                    var newLocation = new Data.EF.Location()
                    {
                        Name = name,
                        Type = 3,
                        ParentId = this.location.Id
                    };
                    controller.AddLocation(newLocation);
                    // The new location is wrapped only after AddLocation has saved it.
                    return new LocationScriptFacade(newLocation);
                }

                // Reached only when a location with this name already exists under this parent.
                throw new FrameworkException(string.Format("A location called '{0}' already exists.", name));
            }
        }

        public IAssetScriptFacade CreateAsset(string name)
        {
            using (var controller = new Data.Controllers.LocationController())
            {
                // Same name check as CreateLocation, so an asset cannot share a name with a
                // sibling location.
                if (controller.GetLocation(this.location, name) == null)
                {
                    var asset = new Data.EF.Location()
                    {
                        Name = name,
                        Type = 4,
                        ParentId = this.location.Id
                    };
                    controller.AddLocation(asset);
                    return new AssetScriptFacade(asset);
                }

                // Thrown with the same message as for locations when the name is already taken.
                throw new FrameworkException(string.Format("A location called '{0}' already exists.", name));
            }
        }
    }
}
