using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using SharpDX;
using SharpDX.Direct2D1;

namespace Milabex.Graphics.Direct2D
{
    /// <summary>
    /// Builds Direct2D path geometries from XAML holding &lt;Path&gt; elements (Fill, Stroke, StrokeThickness,
    /// and the figures in a Data attribute or a &lt;Path.Data&gt;&lt;PathGeometry Figures=... FillRule=.../&gt;).
    /// </summary>
    public static class PathParser
    {
        public static IEnumerable<Path> Parse(Factory factory, string xaml)
        {
            var paths = new List<Path>();
            var document = XDocument.Parse(xaml);

            foreach (var element in document.Descendants().Where(e => e.Name.LocalName == "Path"))
            {
                string figures = (string)element.Attribute("Data");
                string fillRule = null;

                var geometryElement = element.Elements().Where(e => e.Name.LocalName == "Path.Data")
                    .SelectMany(e => e.Elements()).FirstOrDefault(e => e.Name.LocalName == "PathGeometry");
                if (geometryElement != null)
                {
                    figures = (string)geometryElement.Attribute("Figures");
                    fillRule = (string)geometryElement.Attribute("FillRule");
                }

                if (string.IsNullOrWhiteSpace(figures))
                    continue;

                paths.Add(new Path
                {
                    Name = (string)element.Attribute("Name") ?? (string)element.Attributes().FirstOrDefault(a => a.Name.LocalName == "Name"),
                    FillColor = ParseColor((string)element.Attribute("Fill")),
                    StrokeColor = ParseColor((string)element.Attribute("Stroke")),
                    StrokeThickness = ParseFloat((string)element.Attribute("StrokeThickness"), 1.0f),
                    PathGeometry = CreateGeometry(factory, figures, fillRule)
                });
            }

            return paths;
        }

        /// <summary>
        /// Creates a path geometry from path mini-language text.
        /// </summary>
        public static PathGeometry CreateGeometry(Factory factory, string figures, string fillRule)
        {
            bool nonZero;
            var segments = PathMarkup.Parse(figures, null, out nonZero);
            if (fillRule != null)
                nonZero = string.Equals(fillRule, "NonZero", StringComparison.OrdinalIgnoreCase);

            var geometry = new PathGeometry(factory);
            using (var sink = geometry.Open())
            {
                sink.SetFillMode(nonZero ? FillMode.Winding : FillMode.Alternate);

                bool open = false;
                Vector2 current = Vector2.Zero;
                Vector2 start = Vector2.Zero;

                foreach (var segment in segments)
                {
                    var v = segment.Values;
                    if (segment.Kind == 'M')
                    {
                        if (open)
                            sink.EndFigure(FigureEnd.Open);
                        current = start = new Vector2((float)v[0], (float)v[1]);
                        sink.BeginFigure(current, FigureBegin.Filled);
                        open = true;
                        continue;
                    }

                    if (segment.Kind == 'Z')
                    {
                        if (open)
                            sink.EndFigure(FigureEnd.Closed);
                        open = false;
                        current = start;
                        continue;
                    }

                    if (!open)
                    {
                        sink.BeginFigure(current, FigureBegin.Filled);
                        start = current;
                        open = true;
                    }

                    switch (segment.Kind)
                    {
                        case 'L':
                            current = new Vector2((float)v[0], (float)v[1]);
                            sink.AddLine(current);
                            break;
                        case 'Q':
                            current = new Vector2((float)v[2], (float)v[3]);
                            sink.AddQuadraticBezier(new QuadraticBezierSegment { Point1 = new Vector2((float)v[0], (float)v[1]), Point2 = current });
                            break;
                        case 'C':
                            current = new Vector2((float)v[4], (float)v[5]);
                            sink.AddBezier(new BezierSegment { Point1 = new Vector2((float)v[0], (float)v[1]), Point2 = new Vector2((float)v[2], (float)v[3]), Point3 = current });
                            break;
                        case 'A':
                            current = new Vector2((float)v[5], (float)v[6]);
                            sink.AddArc(new ArcSegment
                            {
                                Point = current,
                                Size = new Size2F((float)v[0], (float)v[1]),
                                RotationAngle = (float)v[2],
                                ArcSize = v[3] != 0 ? ArcSize.Large : ArcSize.Small,
                                SweepDirection = v[4] != 0 ? SweepDirection.Clockwise : SweepDirection.CounterClockwise
                            });
                            break;
                    }
                }

                if (open)
                    sink.EndFigure(FigureEnd.Open);
                sink.Close();
            }

            return geometry;
        }

        /// <summary>
        /// Reads a XAML colour: #AARRGGBB, #RRGGBB, #ARGB, #RGB or a known colour name; none is transparent.
        /// </summary>
        public static Color ParseColor(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return Color.Transparent;

            text = text.Trim();
            if (text.StartsWith("#"))
            {
                string hex = text.Substring(1);
                if (hex.Length == 3 || hex.Length == 4)
                    hex = string.Concat(hex.Select(c => new string(c, 2)));
                if (hex.Length == 6)
                    hex = "FF" + hex;
                uint argb;
                if (hex.Length == 8 && uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out argb))
                    return new Color((byte)(argb >> 16), (byte)(argb >> 8), (byte)argb, (byte)(argb >> 24));
                return Color.Transparent;
            }

            var field = typeof(Color).GetField(text, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.IgnoreCase);
            return field != null && field.FieldType == typeof(Color) ? (Color)field.GetValue(null) : Color.Transparent;
        }

        private static float ParseFloat(string text, float fallback)
        {
            float value;
            return text != null && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : fallback;
        }
    }
}
