using ZENRITIX.Core.Scripting;
using ZENRITIX.Framework.Scripting;
using System.Windows;

namespace ZENRITIX.Framework
{
    public class Marker : IExtensible
    {
        /// <summary>
        /// The marker script facade.
        /// </summary>
        private IMarkerScriptFacade markerScriptFacade;

        /// <summary>
        /// Gets the facade.
        /// </summary>
        /// <value>The facade.</value>
        internal IMarkerScriptFacade Facade
        {
            get { return this.markerScriptFacade; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Marker"/> class.
        /// </summary>
        /// <param name="markerScriptFacade">The marker script facade.</param>
        public Marker(IMarkerScriptFacade markerScriptFacade)
        {
            this.markerScriptFacade = markerScriptFacade;
        }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        public Point Position
        {
            get { return this.markerScriptFacade.Position; }
            set { this.markerScriptFacade.Position = value; }
        }
    }
}
