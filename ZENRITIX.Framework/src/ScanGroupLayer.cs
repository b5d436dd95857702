using ZENRITIX.Core.Scripting;

namespace ZENRITIX.Framework
{
    public class ScanGroupLayer
    {
        /// <summary>
        /// The scan group layer script facade.
        /// </summary>
        private IScanGroupLayerScriptFacade scanGroupLayerScriptFacade;

        /// <summary>
        /// Gets the facade.
        /// </summary>
        /// <value>The facade.</value>
        internal IScanGroupLayerScriptFacade Facade
        {
            get { return this.scanGroupLayerScriptFacade; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScanGroupLayer"/> class.
        /// </summary>
        /// <param name="scanGroupLayerScriptFacade">The scan group layer script facade.</param>
        internal ScanGroupLayer(IScanGroupLayerScriptFacade scanGroupLayerScriptFacade)
        {
            this.scanGroupLayerScriptFacade = scanGroupLayerScriptFacade;
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get { return this.scanGroupLayerScriptFacade.Name; }
            set { this.scanGroupLayerScriptFacade.Name = value; }
        }
    }
}
