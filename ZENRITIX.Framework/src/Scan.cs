using ZENRITIX.Core.Scripting;
using ZENRITIX.Framework.Scripting;
using System.Windows;

namespace ZENRITIX.Framework
{
    public class Scan : IExtensible
    {
        /// <summary>
        /// The scan script facade.
        /// </summary>
        private IScanScriptFacade scanScriptFacade;

        /// <summary>
        /// Gets the facade.
        /// </summary>
        /// <value>The facade.</value>
        internal IScanScriptFacade Facade
        {
            get { return this.scanScriptFacade; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Scan"/> class.
        /// </summary>
        /// <param name="scanScriptFacade">The scan script facade.</param>
        public Scan(IScanScriptFacade scanScriptFacade)
        {
            this.scanScriptFacade = scanScriptFacade;
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get { return this.scanScriptFacade.Name; }
            set { this.scanScriptFacade.Name = value; }
        }

        /// <summary>
        /// Sets the data.
        /// </summary>
        /// <param name="layer">The layer.</param>
        /// <param name="data">The data.</param>
        public void SetData(ScanGroupLayer layer, float[] data)
        {
            this.scanScriptFacade.SetData(layer.Facade, data);
        }

        /// <summary>
        /// Gets the bounds.
        /// </summary>
        /// <value>The bounds.</value>
        public Rect Bounds
        {
            get
            {
                return this.scanScriptFacade.Bounds;
            }
        }

        /// <summary>
        /// Gets the size.
        /// </summary>
        /// <value>The size.</value>
        public Size Size { get { return this.scanScriptFacade.Size; } }

        /// <summary>
        /// The data size
        /// </summary>
        public Size DataSize { get { return this.scanScriptFacade.DataSize; } }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>The position.</value>
        public Point Position
        {
            get
            {
                return this.scanScriptFacade.Position;
            }
            set
            {
                this.scanScriptFacade.Position = value;
            }
        }

        /// <summary>
        /// Gets or sets the rotation.
        /// </summary>
        /// <value>The rotation.</value>
        public double Rotation
        {
            get
            {
                return this.scanScriptFacade.Rotation;
            }
            set
            {
                this.scanScriptFacade.Rotation = value;
            }
        }
    }
}
