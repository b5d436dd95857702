using ZENRITIX.Core.Scripting.Facades;
using ZENRITIX.Framework.Scripting;

namespace ZENRITIX.Framework
{
    public class Asset : FrameworkItemBase, IExtensible
    {
        /// <summary>
        /// The asset script facade.
        /// </summary>
        private IAssetScriptFacade assetScriptFacade;

        /// <summary>
        /// Initializes a new instance of the <see cref="Asset"/> class.
        /// </summary>
        /// <param name="assetScriptFacade">The asset script facade.</param>
        public Asset(IAssetScriptFacade assetScriptFacade)
            : base(assetScriptFacade.AssetId, assetScriptFacade.ObjectType)
        {
            this.assetScriptFacade = assetScriptFacade;
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        public int Id
        {
            get { return this.assetScriptFacade.AssetId; }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get { return this.assetScriptFacade.Name; }
            set { this.assetScriptFacade.Name = value; }
        }

        public Inspection CreateInspection(string name)
        {
            return new Inspection(this.assetScriptFacade.CreateInspection(name));
        }

        public Inspection GetInspection(string name)
        {
            return new Inspection(this.assetScriptFacade.GetInspection(name));
        }

        public void AddTag(string name, object value, bool readOnly = true)
        {
            this.assetScriptFacade.AddTag(name, value, readOnly);
        }
    }
}
