using System.Windows;

namespace ZENRITIX.Data.Model
{
    public enum ControlPointBehavior
    {
        Position,
        Parameter,
        Rotation,
        Notation,
    }

    public interface IControlPoint
    {
        ControlPointBehavior Behavior { get; }
        Point Position { get; set; }
    }
}
