using ZENRITIX.Core.Scripting;

namespace ZENRITIX.Framework
{
    public class View
    {
        /// <summary>
        /// Facade for view logic
        /// </summary>
        internal IViewScriptFacade viewScriptFacade;

        /// <summary>
        /// Initializes a new instance of the <see cref="View"/> class.
        /// </summary>
        /// <param name="viewScriptFacade">The view script facade.</param>
        public View(IViewScriptFacade viewScriptFacade)
        {
            this.viewScriptFacade = viewScriptFacade;
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get { return this.viewScriptFacade.Name; }
            set { this.viewScriptFacade.Name = value; }
        }

        /// <summary>
        /// Adds a layer to the view.
        /// </summary>
        public void AddLayer(ScanGroupLayer scanGroupLayer)
        {
            this.viewScriptFacade.AddLayer(scanGroupLayer.Facade);
        }
    }
}
