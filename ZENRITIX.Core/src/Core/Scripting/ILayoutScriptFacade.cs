using System.Windows;
using Milabex.Devices.Common;

namespace ZENRITIX.Core.Scripting
{
    /// <summary>
    /// Represents a layout on an inspection
    /// </summary>
    public interface ILayoutScriptFacade
    {
        /// <summary>
        /// Gets the id of this layout
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Gets or sets the name of this instance
        /// </summary>
        string Name { get; set; }

        float[] GetMeasurements(Rect area);

        float[] GetMeasurements(Rect renderBounds,  Size targetSize, bool applyFilters);

        IAreaScriptFacade GetArea(string name);

        IScanScriptFacade GetScan(string name);

        DevicePosition[] GetPath(string name);

        IAreaScriptFacade CreateArea(string name, Rect bounds);

        IMarkerScriptFacade CreateMarker(Point position);

        void RemoveMarker(IMarkerScriptFacade marker);

        IViewScriptFacade GetView(string name);

        IViewScriptFacade CreateView(string name);

        IScanGroupScriptFacade CreateScanGroup(string name);

        /// <summary>
        /// Adds a scan to the bottom layer of this layout at the provided position and with the provided rotation
        /// </summary>
        void AddScan(IScanScriptFacade scan, Point position, double rotation);

        /// <summary>
        /// Opens this layout in the inspection viewer
        /// </summary>
        /// <param name="viewScriptFacade"></param>
        void LoadView(IViewScriptFacade viewScriptFacade);

        /// <summary>
        /// Gets the view that is currently active in the inspection viewer
        /// </summary>
        IViewScriptFacade ActiveView { get; }

        /// <summary>
        /// Gets the bounds of all the scans combined
        /// </summary>
        Rect GetScanBounds();
    }
}
