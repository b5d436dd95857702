/*
 * Contracts for shapes that draw their own line thickness at a given zoom, and for shapes that
 * need a font name and size.
 */
using Milabex.Graphics.Direct2D;

namespace ZENRITIX.CoreModules.Graphics.Shapes
{
    /// <summary>
    /// This interface indicates a shape that can have configurable thickness
    /// </summary>
    public interface IHasThickness
    {
        void DrawThickness(Direct2DSurface direct2DSurface, double displayZoom);
    }

    public interface IRequiresFont
    {
        void SetFont(string fontName, int fontSize);

        string FontName { get; }

        int FontSize { get; }
    }
}
