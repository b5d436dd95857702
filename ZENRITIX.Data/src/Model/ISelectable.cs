/*
 * Selectable items: a selection flag, world bounds with a change event, a point hit test at a
 * given zoom, z-order and group.
 */
using System;
using System.Windows;

namespace ZENRITIX.Data.Model
{
    public interface ISelectable
    {
        bool IsSelected { get; set; }
        Rect WorldBounds { get; set; }
        event EventHandler BoundsChanged;
        bool InActualBounds(Point point, double zoom);
        int ZIndex { get; set; }
        int? GroupId { get; set; }
    }
}
