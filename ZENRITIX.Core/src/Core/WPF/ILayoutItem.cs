/*
 * Declares a selectable, movable layout item with local and world bounds, rotation, scaling and Z
 * order. It offers hit tests against a world point or rectangle at a given display zoom, plus
 * bounds recalculation and content regeneration.
 */
using System.Windows;
using Milabex.Collections;

namespace ZENRITIX.Core.WPF
{
    public interface ILayoutItem : IQuadObject
    {
        Rect Bounds { get; }

        Rect WorldBounds { get; }

        bool Selected { get; set; }

        
        Point Position { get; set; }

        
        bool CanRotate { get; }

        double Rotation { get; set; }

        double ScaleX { get; set; }

        double ScaleY { get; set; }

        int ZIndex { get; set; }



        bool InActualBounds(Point worldPosition, double displayZoom);

        bool InActualBounds(Rect worldBounds, double displayZoom);

        string SourceType { get; }

        void RecalculateBounds();

        void RegenerateContent();
    }
}
