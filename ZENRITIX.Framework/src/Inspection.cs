using ZENRITIX.Core.Scripting;
using ZENRITIX.Framework.Scripting;

namespace ZENRITIX.Framework
{
    public class Inspection : FrameworkItemBase, IExtensible
    {
        /// <summary>
        /// The inspection script facade.
        /// </summary>
        private IInspectionScriptFacade inspectionScriptFacade;

        /// <summary>
        /// Initializes a new instance of the <see cref="Inspection"/> class.
        /// </summary>
        /// <param name="inspectionScriptFacade">The inspection script facade.</param>
        public Inspection(IInspectionScriptFacade inspectionScriptFacade) : base(inspectionScriptFacade.Id, inspectionScriptFacade.ObjectType)
        {
            this.inspectionScriptFacade = inspectionScriptFacade;
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get { return this.inspectionScriptFacade.Name; }
            set { this.inspectionScriptFacade.Name = value; }
        }

        /// <summary>
        /// Gets the layout.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public Layout GetLayout(string name)
        {
            var layoutScriptFacade = this.inspectionScriptFacade.GetLayout(name);

            return new Layout(layoutScriptFacade);
        }

        /// <summary>
        /// Creates the layout.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public Layout CreateLayout(string name)
        {
            var layoutScriptFacade = this.inspectionScriptFacade.CreateLayout(name);

            return new Layout(layoutScriptFacade);
        }
    }
}
