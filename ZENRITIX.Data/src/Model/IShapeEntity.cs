/*
 * Persisted shape fields: position, scale and rotation as doubles, z-order, the owning layout and
 * view ids, a nullable group id, and style settings with colors held as strings.
 */
using System;

namespace ZENRITIX.Data.Model
{
    public interface IShapeEntity
    {
        double PositionX { get; set; }
        double PositionY { get; set; }

        double ScaleX { get; set; }
        double ScaleY { get; set; }

        double Rotation { get; set; }
        int ZIndex { get; set; }

        // Relationships
        int LayoutId { get; set; }
        int ViewId { get; set; }
        Nullable<int> GroupId { get; set; }

        int Id { get; set; }
        string StrokeColor { get; set; }
        string FillColor { get; set; }
        double StrokeWidth { get; set; }
        string LabelColor { get; set; }
        bool StrokeScaling { get; set; }
        bool IsClosedPath { get; set; }
        ObjectType ObjectType { get; }
    }
}
