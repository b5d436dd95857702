using System;
using System.Windows;

namespace Milabex.Collections
{
    /// <summary>An item a <see cref="QuadTree{T}"/> can hold: its bounds, and an event when they change.</summary>
    public interface IQuadObject
    {
        Rect Bounds { get; }

        event EventHandler BoundsChanged;
    }
}
