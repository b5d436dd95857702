using ZENRITIX.Core.Scripting.Facades;

namespace ZENRITIX.Framework
{
    public class Location : FrameworkItemBase
    {
        /// <summary>
        /// The location script facade
        /// </summary>
        private ILocationScriptFacade locationScriptFacade;

        /// <summary>
        /// Initializes a new instance of the <see cref="Location"/> class.
        /// </summary>
        /// <param name="locationScriptFacade">An object of type ILocation</param>
        public Location(ILocationScriptFacade locationScriptFacade) : base(locationScriptFacade.Id, locationScriptFacade.ObjectType)
        {
            this.locationScriptFacade = locationScriptFacade;
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get { return this.locationScriptFacade.Name; }
            set { this.locationScriptFacade.Name = value; }
        }

        /// <summary>
        /// Create a new location as a child of this object.
        /// </summary>
        /// <param name="name">The name of the location.</param>
        /// <returns></returns>
        public Location CreateLocation(string name)
        {
            var newLocationFacade = this.locationScriptFacade.CreateLocation(name);

            return new Location(newLocationFacade);
        }

        /// <summary>
        /// Create an asset as a child of this object.
        /// </summary>
        /// <param name="name">The name of the asset.</param>
        /// <returns></returns>
        public Asset CreateAsset(string name)
        {
            var newAssetFacade = this.locationScriptFacade.CreateAsset(name);

            return new Asset(newAssetFacade);
        }
    }
}
