using ZENRITIX.Core.Scripting.Facades;
using ZENRITIX.Framework.Scripting;

namespace ZENRITIX.Framework
{
    public class Component : FrameworkItemBase, IExtensible
    {
        /// <summary>
        /// The component script facade.
        /// </summary>
        private IComponentScriptFacade componentScriptFacade;

        /// <summary>
        /// Initializes a new instance of the <see cref="Component"/> class.
        /// </summary>
        /// <param name="assetScriptFacade">The component script facade.</param>
        public Component(IComponentScriptFacade assetScriptFacade) : base(assetScriptFacade.Id, assetScriptFacade.ObjectType)
        {
            this.componentScriptFacade = assetScriptFacade;
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get { return this.componentScriptFacade.Name; }
            set { this.componentScriptFacade.Name = value; }
        }

        public Inspection CreateInspection(string name)
        {
            return new Inspection(this.componentScriptFacade.CreateInspection(name));
        }

        public Inspection GetInspection(string name)
        {
            return new Inspection(this.componentScriptFacade.GetInspection(name));
        }

        public void AddTag(string name, object value, bool readOnly = true)
        {
            this.componentScriptFacade.AddTag(name, value, readOnly);
        }
    }
}
