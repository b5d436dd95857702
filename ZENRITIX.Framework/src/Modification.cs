using ZENRITIX.Core.Scripting;
using ZENRITIX.Framework.Scripting;

namespace ZENRITIX.Framework
{
    public class Modification : IExtensible
    {
        /// <summary>
        /// The modification script facade.
        /// </summary>
        private IModificationScriptFacade modificationScriptFacade;

        /// <summary>
        /// Initializes a new instance of the <see cref="Modification" /> class.
        /// </summary>
        /// <param name="modificationScriptFacade">The modification script facade.</param>
        public Modification(IModificationScriptFacade modificationScriptFacade)
        {
            this.modificationScriptFacade = modificationScriptFacade;
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get { return this.modificationScriptFacade.Name; }
            set { this.modificationScriptFacade.Name = value; }
        }

        /// <summary>
        /// Gets the measurements for all the data in the layout.
        /// The measurements are in mm or degrees.
        /// The vector is in the form of 
        /// [x,y]
        ///  0 1
        /// c = width
        /// r = height
        /// [c,r] = [c * r > 1 ]
        /// the format of the measuremnt is : x,y,t,p
        /// t = time stamp in unix time (milliseconds)
        /// p = pressure from 0 to 1.
        /// (x,y) is for the sensor
        /// (x + w, y + h) is for the sensor + width;
        /// p = -1 for missing data.
        /// </summary>
        /// <returns></returns>
        public float[] GetMeasurements()
        {
            return this.modificationScriptFacade.GetMeasurements();
        }

        /// <summary>
        /// Sets the mask.
        /// </summary>
        /// <param name="maskData">The mask data.</param>
        public void SetMask(float[] maskData)
        {
            this.modificationScriptFacade.SetMask(maskData);
        }

        /// <summary>
        /// Gets the layout this modification belongs to.
        /// </summary>
        /// <value>The layout.</value>
        public Layout Layout
        {
            get
            {
                return new Layout(this.modificationScriptFacade.Layout);
            }
        }
    }
}
