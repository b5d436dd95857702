using ZENRITIX.Core.Scripting;
using System.Windows;

namespace ZENRITIX.Framework
{
    public class ScanGroup
    {
        /// <summary>
        /// The scan group script facade.
        /// </summary>
        private IScanGroupScriptFacade scanGroupScriptFacade;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScanGroup"/> class.
        /// </summary>
        /// <param name="scanGroupScriptFacade">The scan group script facade.</param>
        internal ScanGroup(IScanGroupScriptFacade scanGroupScriptFacade)
        {
            this.scanGroupScriptFacade = scanGroupScriptFacade;
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get { return this.scanGroupScriptFacade.Name; }
            set { this.scanGroupScriptFacade.Name = value; }
        }

        /// <summary>
        /// Creates the layer.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public ScanGroupLayer CreateLayer(string name)
        {
            return new ScanGroupLayer(this.scanGroupScriptFacade.CreateLayer(name));
        }

        /// <summary>
        /// Creates the scan.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="actualSize">Size of the actual.</param>
        /// <param name="dataSize">Size of the data.</param>
        /// <returns></returns>
        public Scan CreateScan(string name, Size actualSize, Size dataSize)
        {
            return new Scan(this.scanGroupScriptFacade.CreateScan(name, actualSize, dataSize));
        }
    }
}
