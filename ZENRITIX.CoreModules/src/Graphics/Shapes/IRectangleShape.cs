/*
 * A rectangle shape defined by four corner points and linked to its stored shape entity.
 */
using System.Windows;
using ZENRITIX.Data.Model;

namespace ZENRITIX.CoreModules.Graphics.Shapes
{
    public interface IRectangleShape
    {
        IShapeEntity Entity { get; set; }

        Point TopLeft { get; set; }

        Point BottomLeft { get; set; }

        Point BottomRight { get; set; }

        Point TopRight { get; set; }
    }
}
