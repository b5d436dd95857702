using ZENRITIX.Core.Scripting;
using ZENRITIX.Core.Scripting.Facades;
using ZENRITIX.Framework.Scripting;
using Milabex.Devices.Common;
using System.Windows;

namespace ZENRITIX.Framework
{
    public class Layout : FrameworkItemBase, IExtensible
    {
        /// <summary>
        /// The layout script facade.
        /// </summary>
        private ILayoutScriptFacade layoutScriptFacade;

        /// <summary>
        /// Initializes a new instance of the <see cref="Layout"/> class.
        /// </summary>
        /// <param name="layoutScriptFacade">The layout script facade.</param>
        public Layout(ILayoutScriptFacade layoutScriptFacade) : base(layoutScriptFacade.Id, (int)ZENRITIX.Data.Model.ObjectType.Layout)
        {
            this.layoutScriptFacade = layoutScriptFacade;
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get { return this.layoutScriptFacade.Name; }
            set { this.layoutScriptFacade.Name = value; }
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
        /// <param name="area">The area.</param>
        /// <returns></returns>
        public float[] GetMeasurements(Rect area)
        {
            return this.layoutScriptFacade.GetMeasurements(area);
        }

        /// <summary>
        /// Gets the complete path taken
        /// </summary>
        /// <param name="name">The simulated device: e.g SimulatedZENRITIXAcquisitionDevice</param>
        /// <returns></returns>
        public DevicePosition[] GetPath(string name)
        {
            return this.layoutScriptFacade.GetPath(name);
        }

        /// <summary>
        /// Gets the area.
        /// </summary>
        /// <param name="name">The name of the area.</param>
        /// <returns></returns>
        public Area GetArea(string name)
        {
            return new Area(this.layoutScriptFacade.GetArea(name));
        }

        /// <summary>
        /// Gets the scan.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public Scan GetScan (string name)
        {
            return new Scan(this.layoutScriptFacade.GetScan(name));
        }

        /// <summary>
        /// Gets the view.
        /// </summary>
        /// <param name="name">The name.</param>
        public View GetView (string name)
        {
            return new View(this.layoutScriptFacade.GetView(name));
        }

        /// <summary>
        /// Creates an area.
        /// </summary>
        /// <param name="name">The name of the area.</param>
        /// <param name="bounds">The bounds of the area.</param>
        /// <returns></returns>
        public Area CreateArea(string name, Rect bounds)
        {
            return new Area(this.layoutScriptFacade.CreateArea(name, bounds));
        }

        /// <summary>
        /// Creates the scan group.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public ScanGroup CreateScanGroup(string name)
        {
            return new ScanGroup(this.layoutScriptFacade.CreateScanGroup(name));
        }

        /// <summary>
        /// Adds the scan onto a given postion.
        /// </summary>
        /// <param name="scan">The scan.</param>
        /// <param name="position">The position.</param>
        /// <param name="rotation">The rotation.</param>
        public void AddScan(Scan scan, Point position, double rotation)
        {
            this.layoutScriptFacade.AddScan(scan.Facade, position, rotation);
        }

        /// <summary>
        /// Creates the view.
        /// </summary>
        /// <param name="name">The name of the view to create.</param>
        public View CreateView(string name)
        {
            return new View(this.layoutScriptFacade.CreateView(name));
        }

        /// <summary>
        /// Creates a marker.
        /// </summary>
        public Marker CreateMarker(Point position)
        {
            return new Marker(this.layoutScriptFacade.CreateMarker(position));
        }

        /// <summary>
        /// Removes a marker from the layout.
        /// </summary>
        /// <param name="marker">The marker.</param>
        public void RemoveMarker(Marker marker)
        {
            if (marker == null)
            {
                return;
            }

            this.layoutScriptFacade.RemoveMarker(marker.Facade);
        }

        /// <summary>
        /// Gets the size of the physical data.
        /// </summary>
        /// <returns></returns>
        public Rect GetScanBounds()
        {
            return this.layoutScriptFacade.GetScanBounds();
        }

        /// <summary>
        /// Retrieves selected measurements based on the specified data bounds and target size.
        /// </summary>
        /// <param name="renderBounds">The bounds of the data to return.</param>
        /// <param name="targetSize">A size that the image of must be.</param>
        /// <param name="applyFilters">if set to <c>true</c> [apply filters].</param>
        public float[] GetMeasurements(Rect renderBounds, Size targetSize, bool applyFilters = false)
        {
            return this.layoutScriptFacade.GetMeasurements(renderBounds, targetSize, applyFilters);
        }

        /// <summary>
        /// Loads the view.
        /// </summary>
        /// <param name="view">The view.</param>
        public void LoadView(View view)
        {
            this.layoutScriptFacade.LoadView(view.viewScriptFacade);
        }

        /// <summary>
        /// Gets the active view.
        /// </summary>
        /// <value>The active view.</value>
        public View ActiveView
        {
            get
            {
                IViewScriptFacade view = this.layoutScriptFacade.ActiveView;
                if (view == null)
                {
                    return null; ;
                }

                return new View(view);
            }
        }
    }
}
