namespace Milabex.Graphics.Direct2D
{
    /// <summary>
    /// The Direct2D drawing surface the layout shapes draw on (ZENRITIX.Data IShape.Draw and DrawControlPoints).
    /// Only the type is here so far: its drawing members (GetBrush, DrawLine, PushTransform...) belong with the
    /// layout renderer that creates it.
    /// </summary>
    public class Direct2DSurface
    {
    }
}
