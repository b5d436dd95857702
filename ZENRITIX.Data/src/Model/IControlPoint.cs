/*
 * A control point has a settable position and a fixed behavior from this enum. The enum has no
 * explicit values, so its numbers follow declaration order from 0.
 */
using System.Windows;

namespace ZENRITIX.Data.Model
{
    public enum ControlPointBehavior
    {
        Position,
        Parameter,
        Rotation,
        Notation,
        Snap,
        SnapToAxis,
        Always,
        Horizontal,
        Free,
    }

    public interface IControlPoint
    {
        ControlPointBehavior Behavior { get; }
        Point Position { get; set; }
    }
}
