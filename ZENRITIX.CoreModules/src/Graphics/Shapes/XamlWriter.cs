/*
 * Exports a group or path-geometry shape to a WPF XAML document. The document is a Viewbox holding
 * a Canvas sized to shape.Bounds, which holds a layer Canvas with one Path element per
 * PathGeometryShape. Write first requires an origin, the transformed start of the first usable
 * path, and throws without one. It then takes a centre from the min/max of all segment endpoints
 * and Bezier control points and passes that centre to every path's GenerateOriginXAML. Groups are
 * walked recursively in GroupedItems order; other shape types add nothing to bounds, origin or
 * output.
 */
using ZENRITIX.CoreModules.Graphics.Shapes.Items;
using ZENRITIX.Data.Model;
using Milabex.Core;
using Milabex.Graphics;
using SharpDX;
using System;
using System.Globalization;
using System.IO;
using System.Windows;

namespace ZENRITIX.CoreModules.Graphics.Shapes
{
    using Point = System.Windows.Point;

    public static class XamlWriter
    {
        /// <summary>
        /// The writer is flushed but not disposed, so the caller's stream stays open.
        /// StreamWriter(Stream) encodes as UTF-8.
        /// </summary>
        public static void Write(Stream stream, IShape shape)
        {
            // The origin only decides whether export proceeds; the centre point is what positions
            // the paths.
            Nullable<Point> shapeOrigin = GetShapeOrigin(shape);
            Point shapeCentrePoint = GetShapeCenterPoint(shape);

            if (shapeOrigin.HasValue)
            {
                StreamWriter writer = new StreamWriter(stream);

                writer.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");

                writer.WriteLine("<Viewbox xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" Stretch=\"Uniform\">");

                // Invariant culture keeps '.' as the decimal separator in the attribute values.
                writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "<Canvas Name=\"Export\" Width=\"{0}\" Height=\"{1}\" Background=\"Transparent\">", shape.Bounds.Width, shape.Bounds.Height));

                writer.WriteLine("<Canvas.Resources>");
                writer.WriteLine("</Canvas.Resources>");

                writer.WriteLine("<Canvas Name=\"Layer1\" Background=\"Transparent\">");

                if (shape is GroupShape)
                {
                    WriteGroup(writer, shape as GroupShape, shapeCentrePoint);
                }
                else
                {
                    WriteShape(writer, shape, shapeCentrePoint);
                }

                writer.WriteLine("</Canvas>");

                writer.WriteLine("</Canvas>");

                writer.WriteLine("</Viewbox>");

                writer.Flush();
            }
            else
            {
                // Reached when no path in the tree has a line or Bezier first segment, for example
                // an empty group; nothing is written to the stream.
                throw new Exception("Unable to get origin for shape");
            }
        }

        private static Point GetShapeCenterPoint(IShape shape)
        {
            Point point = new Point();

            // Sentinels that any real point replaces. With no points at all the centre averages to
            // (0, 0), but Write only proceeds once a path exists.
            Point max = new Point(-9999999.0, -9999999.0);
            Point min = new Point(9999999.0, 9999999.0);

            GetShapeBounds(shape, ref max, ref min);

            point.X = (max.X + min.X) / 2.0;
            point.Y = (max.Y + min.Y) / 2.0;

            return point;
        }

        /// <summary>
        /// Shape types other than groups and path-geometry shapes leave max and min untouched.
        /// </summary>
        private static void GetShapeBounds(IShape shape, ref Point max, ref Point min)
        {
            if (shape is GroupShape)
            {
                GetGroupBounds(shape as GroupShape, ref max, ref min);
                return;
            }

            if (shape is PathGeometryShape)
            {
                GetPathBounds(shape as PathGeometryShape, ref max, ref min);
                return;
            }

            return;
        }

        private static void GetGroupBounds(GroupShape groupShape, ref Point max, ref Point min)
        {
            foreach (IGroupable groupable in groupShape.GroupedItems)
            {
                // A grouped item that is not an IShape arrives as null, matches neither type test,
                // and contributes nothing.
                GetShapeBounds(groupable as IShape, ref max, ref min);
            }
        }

        private static void GetPathBounds(PathGeometryShape shape, ref Point max, ref Point min)
        {
            // Rotates by −Rotation, then translates by Position, the same transform GetPathOrigin
            // uses, so bounds and origin share one space.
            Matrix3x2 rotationTransform = Matrix3x2.Rotation((float)-shape.Rotation) * Matrix3x2.Translation((float)shape.Position.X, (float)shape.Position.Y);

            // The first segment's type picks the branch, and the foreach casts every segment to
            // that type, so a path needs at least one segment, all of the same kind.
            if (shape.PathSegments[0] is LinePathSegment)
            {
                foreach (LinePathSegment segment in shape.PathSegments)
                {
                    Vector2 start = Matrix3x2.TransformPoint(rotationTransform, segment.Start.ToVector2());

                    max = CheckMaxLimit(max, start.ToPoint());
                    min = CheckMinLimit(min, start.ToPoint());

                    Vector2 end = Matrix3x2.TransformPoint(rotationTransform, segment.End.ToVector2());

                    max = CheckMaxLimit(max, end.ToPoint());
                    min = CheckMinLimit(min, end.ToPoint());
                }
            }
            else if (shape.PathSegments[0] is BezierPathSegment)
            {
                foreach (BezierPathSegment segment in shape.PathSegments)
                {
                    Vector2 start = Matrix3x2.TransformPoint(rotationTransform, segment.Start.ToVector2());
                    // Parameter1 is included alongside the endpoints so the curve's control point
                    // widens the bounds.
                    Vector2 control = Matrix3x2.TransformPoint(rotationTransform, segment.Parameter1.ToVector2());

                    max = CheckMaxLimit(max, start.ToPoint());
                    min = CheckMinLimit(min, start.ToPoint());

                    Vector2 end = Matrix3x2.TransformPoint(rotationTransform, segment.End.ToVector2());

                    max = CheckMaxLimit(max, end.ToPoint());
                    min = CheckMinLimit(min, end.ToPoint());

                    max = CheckMaxLimit(max, control.ToPoint());
                    min = CheckMinLimit(min, control.ToPoint());
                }
            }
        }

        /// <summary>
        /// Each axis is checked on its own, so the result can combine different points: max (5,1)
        /// and new (3,8) give (5,8).
        /// </summary>
        private static Point CheckMaxLimit(Point currentPoint, Point newPoint)
        {
            Point point = currentPoint;

            if (newPoint.X > currentPoint.X)
            {
                point.X = newPoint.X;
            }

            if (newPoint.Y > currentPoint.Y)
            {
                point.Y = newPoint.Y;
            }

            return point;
        }

        private static Point CheckMinLimit(Point currentPoint, Point newPoint)
        {
            Point point = currentPoint;

            if (newPoint.X < currentPoint.X)
            {
                point.X = newPoint.X;
            }

            if (newPoint.Y < currentPoint.Y)
            {
                point.Y = newPoint.Y;
            }

            return point;
        }

        private static Nullable<Point> GetShapeOrigin(IShape shape)
        {
            if (shape is GroupShape)
            {
                return GetGroupOrigin(shape as GroupShape);
            }

            if (shape is PathGeometryShape)
            {
                return GetPathOrigin(shape as PathGeometryShape);
            }

            return null;
        }

        private static Nullable<Point> GetGroupOrigin(GroupShape groupShape)
        {
            // Depth-first: the first item, at any nesting level, that yields an origin wins.
            foreach (IGroupable groupable in groupShape.GroupedItems)
            {
                Nullable<Point> point = GetShapeOrigin(groupable as IShape);

                if (point.HasValue)
                {
                    return point;
                }
            }

            return null;
        }

        private static Nullable<Point> GetPathOrigin(PathGeometryShape shape)
        {
            // Any other first-segment type yields no origin for this path.
            if (shape.PathSegments[0] is LinePathSegment || shape.PathSegments[0] is BezierPathSegment)
            {
                Matrix3x2 rotationTransform = Matrix3x2.Rotation((float)-shape.Rotation) * Matrix3x2.Translation((float)shape.Position.X, (float)shape.Position.Y);
                IPathSegment segment = shape.PathSegments[0];
                return (Matrix3x2.TransformPoint(rotationTransform, segment.Start.ToVector2())).ToPoint();
            }

            return null;
        }

        private static void WriteGroup(StreamWriter writer, GroupShape groupShape, Point groupOrigin)
        {
            foreach (IGroupable groupable in groupShape.GroupedItems)
            {
                // Non-shape items are skipped. Nested groups pass the same centre down, so all
                // paths share one reference point.
                if (groupable is IShape)
                {
                    if (groupable is GroupShape)
                    {
                        WriteGroup(writer, groupable as GroupShape, groupOrigin);
                    }
                    else
                    {
                        WriteShape(writer, groupable as IShape, groupOrigin);
                    }
                }
            }
        }

        private static void WriteShape(StreamWriter writer, IShape shape, Point groupOrigin)
        {
            // Only path-geometry shapes produce output; other shapes are silently skipped.
            if (shape is PathGeometryShape)
            {
                WritePathGeometryShape(writer, shape as PathGeometryShape, groupOrigin);
                return;
            }
        }

        private static void WritePathGeometryShape(StreamWriter writer, PathGeometryShape shape, Point groupOrigin)
        {
            // The element name comes from the entity id, so it is unique only as far as ids are.
            string pathName = string.Format("Path_{0}", shape.Entity.Id);

            // The Fill attribute appears only when a fill is set. StrokeColor.Value is read in
            // both branches, so a stroke colour must be present.
            if (shape.FillColor.HasValue)
            {
                writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "<Path xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" Name=\"{0}\" StrokeThickness=\"{1}\" Stroke=\"{2}\" Fill=\"{3}\" StrokeLineJoin=\"Miter\" StrokeStartLineCap=\"Flat\" StrokeEndLineCap=\"Flat\">", pathName, shape.StrokeWidth, ColorHelper.ToHTMLFormattedString(shape.StrokeColor.Value), ColorHelper.ToHTMLFormattedString(shape.FillColor.Value)));
            }
            else
            {
                writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "<Path xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" Name=\"{0}\" StrokeThickness=\"{1}\" Stroke=\"{2}\" StrokeLineJoin=\"Miter\" StrokeStartLineCap=\"Flat\" StrokeEndLineCap=\"Flat\">", pathName, shape.StrokeWidth, ColorHelper.ToHTMLFormattedString(shape.StrokeColor.Value)));
            }

            writer.WriteLine("<Path.Data>");

            // Figure coordinates are generated relative to the shared centre point passed down
            // from Write.
            writer.WriteLine(string.Format("<PathGeometry Figures=\"{0}\" />", shape.GenerateOriginXAML(groupOrigin)));

            writer.WriteLine("</Path.Data>");

            writer.WriteLine("</Path>");
        }
    }
}
