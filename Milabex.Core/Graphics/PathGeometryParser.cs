using System;
using System.Collections.Generic;

namespace Milabex.Graphics
{
    /// <summary>
    /// Kinds of <see cref="GeometryCommand"/>.
    /// </summary>
    public enum CommandType
    {
        PATH,
        LINE,
        BEZIER,
        RECTANGLE,
        ROUNDEDRECTANGLE,
        ELLIPSE
    }

    /// <summary>
    /// One command of a stored shape geometry, with its numbers.
    /// PATH: x, y (start); LINE: x, y (end); BEZIER: control x, y, end x, y;
    /// RECTANGLE: top-left x, y, bottom-right x, y; ROUNDEDRECTANGLE: as RECTANGLE, then radius x, y;
    /// ELLIPSE: centre x, y, radius x, y.
    /// </summary>
    public class GeometryCommand
    {
        public GeometryCommand(CommandType commandType, double[] arguments)
        {
            CommandType = commandType;
            Arguments = arguments;
        }

        public CommandType CommandType { get; private set; }

        public double[] Arguments { get; private set; }
    }

    /// <summary>
    /// Reads the geometry text the layout shapes store in Shape.XAML: the path mini-language for paths
    /// ("M x,y L x,y Q cx,cy x,y ...") and the shape forms "r x1,y1 x2,y2" (rectangle),
    /// "u x1,y1 x2,y2 rx,ry" (rounded rectangle) and "e cx,cy rx,ry" (ellipse).
    /// </summary>
    public static class PathGeometryParser
    {
        private static readonly Dictionary<char, int> ShapeCommands = new Dictionary<char, int>
        {
            { 'r', 4 }, { 'u', 6 }, { 'e', 4 }
        };

        public static IEnumerable<GeometryCommand> ParseGeometry(string geometry)
        {
            bool fillRuleNonZero;
            var commands = new List<GeometryCommand>();

            foreach (var segment in PathMarkup.Parse(geometry, ShapeCommands, out fillRuleNonZero))
            {
                switch (segment.Kind)
                {
                    case 'M':
                        commands.Add(new GeometryCommand(CommandType.PATH, segment.Values));
                        break;
                    case 'L':
                        commands.Add(new GeometryCommand(CommandType.LINE, segment.Values));
                        break;
                    case 'Q':
                        commands.Add(new GeometryCommand(CommandType.BEZIER, segment.Values));
                        break;
                    case 'r':
                        commands.Add(new GeometryCommand(CommandType.RECTANGLE, segment.Values));
                        break;
                    case 'u':
                        commands.Add(new GeometryCommand(CommandType.ROUNDEDRECTANGLE, segment.Values));
                        break;
                    case 'e':
                        commands.Add(new GeometryCommand(CommandType.ELLIPSE, segment.Values));
                        break;
                    case 'Z':
                        // Closing is kept on the shape (IsClosedPath).
                        break;
                    default:
                        throw new FormatException(string.Format("Path command '{0}' is not supported in a shape geometry.", segment.Kind));
                }
            }

            return commands;
        }
    }
}
