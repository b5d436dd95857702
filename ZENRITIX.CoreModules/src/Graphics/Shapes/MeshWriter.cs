using ZENRITIX.CoreModules.Graphics.Shapes.Items;
using ZENRITIX.Data.Model;
using Milabex.Core;
using Milabex.Graphics;
using SharpDX;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ZENRITIX.CoreModules.Graphics.Shapes
{
    using Point = System.Windows.Point;

    /// <summary>
    /// Writes the filled outline of a path shape (or of each path shape of a group) as a triangle mesh:
    /// the "Vertex" (X, Y, Z, C) and "Triangle" (I1, I2, I3) elements that ZENRITIX.Framework's MeshReader.ReadMeshFile reads.
    /// </summary>
    public static class MeshWriter
    {
        private const double CURVE_STEP = 0.1;

        public static void Write(Stream stream, IShape shape)
        {
            var vertices = new XElement("Vertices");
            var triangles = new XElement("Triangles");

            WriteShape(shape, vertices, triangles);

            new XDocument(new XElement("Mesh", vertices, triangles)).Save(stream);
        }

        private static void WriteShape(IShape shape, XElement vertices, XElement triangles)
        {
            if (shape is GroupShape)
            {
                foreach (IGroupable groupable in (shape as GroupShape).GroupedItems)
                {
                    if (groupable is IShape)
                        WriteShape(groupable as IShape, vertices, triangles);
                }
            }
            else if (shape is PathGeometryShape)
            {
                WritePathGeometryShape(shape as PathGeometryShape, vertices, triangles);
            }
        }

        private static void WritePathGeometryShape(PathGeometryShape shape, XElement vertices, XElement triangles)
        {
            Matrix3x2 rotationTransform = Matrix3x2.Rotation((float)-shape.Rotation) * Matrix3x2.Translation((float)shape.Position.X, (float)shape.Position.Y);
            var outline = new List<Point>();
            foreach (IPathSegment segment in shape.PathSegments)
            {
                foreach (Point point in segment.GetPoints(CURVE_STEP))
                {
                    Point p = Matrix3x2.TransformPoint(rotationTransform, point.ToVector2()).ToPoint();
                    if (outline.Count == 0 || outline[outline.Count - 1] != p)
                        outline.Add(p);
                }
            }
            if (outline.Count > 1 && outline[0] == outline[outline.Count - 1])
                outline.RemoveAt(outline.Count - 1);
            if (outline.Count < 3)
                return;

            Color? color = shape.FillColor ?? shape.StrokeColor;
            string htmlColor = ColorHelper.ToHTMLFormattedString(color ?? Color.Gray);
            int firstIndex = vertices.Elements().Count();
            foreach (Point p in outline)
                vertices.Add(new XElement("Vertex", new XAttribute("X", (float)p.X), new XAttribute("Y", (float)p.Y), new XAttribute("Z", 0f), new XAttribute("C", htmlColor)));

            foreach (int[] triangle in Triangulate(outline))
                triangles.Add(new XElement("Triangle", new XAttribute("I1", firstIndex + triangle[0]), new XAttribute("I2", firstIndex + triangle[1]), new XAttribute("I3", firstIndex + triangle[2])));
        }

        /// <summary>
        /// Ear clipping of a simple polygon, either winding; returns counter-clockwise index triples.
        /// </summary>
        internal static List<int[]> Triangulate(IList<Point> polygon)
        {
            var result = new List<int[]>();
            var indices = new List<int>();
            for (int i = 0; i < polygon.Count; i++)
                indices.Add(i);
            if (SignedArea(polygon) < 0)
                indices.Reverse();

            int guard = 0;
            while (indices.Count > 3 && guard++ < polygon.Count * polygon.Count)
            {
                for (int i = 0; i < indices.Count; i++)
                {
                    int a = indices[(i + indices.Count - 1) % indices.Count], b = indices[i], c = indices[(i + 1) % indices.Count];
                    if (Cross(polygon[a], polygon[b], polygon[c]) <= 0)
                        continue;
                    bool containsOther = false;
                    foreach (int j in indices)
                    {
                        if (j != a && j != b && j != c && InTriangle(polygon[j], polygon[a], polygon[b], polygon[c]))
                        {
                            containsOther = true;
                            break;
                        }
                    }
                    if (containsOther)
                        continue;
                    result.Add(new[] { a, b, c });
                    indices.RemoveAt(i);
                    break;
                }
            }
            if (indices.Count == 3)
                result.Add(new[] { indices[0], indices[1], indices[2] });
            return result;
        }

        private static double SignedArea(IList<Point> polygon)
        {
            double area = 0;
            for (int i = 0; i < polygon.Count; i++)
            {
                Point p = polygon[i], q = polygon[(i + 1) % polygon.Count];
                area += p.X * q.Y - q.X * p.Y;
            }
            return area / 2;
        }

        private static double Cross(Point a, Point b, Point c)
        {
            return (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
        }

        private static bool InTriangle(Point p, Point a, Point b, Point c)
        {
            return Cross(a, b, p) >= 0 && Cross(b, c, p) >= 0 && Cross(c, a, p) >= 0;
        }
    }
}
