// Stand-in for CadLib's WW.Cad (CAD library, not served): an ASCII DXF reader for the 2D entities
// (LINE, LWPOLYLINE, POLYLINE/VERTEX, CIRCLE, ARC, POINT) and a GDI+ drawing of them. Binary DWG is not read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using WW.Cad.Model;
using WW.Math;

namespace WW.Cad.Model
{
    /// <summary>A drawing: its entities as polylines (arcs and circles are flattened).</summary>
    public class DxfModel
    {
        internal List<DxfPolyline> Polylines { get; } = new List<DxfPolyline>();
    }

    internal class DxfPolyline
    {
        public List<Point3D> Points { get; } = new List<Point3D>();
        public bool Closed { get; set; }
    }
}

namespace WW.Cad.Tables
{
    internal static class NamespaceMarker { }
}

namespace WW.Cad.IO
{
    public static class DxfReader
    {
        public static DxfModel Read(string fileName)
        {
            var pairs = new List<KeyValuePair<int, string>>();
            using (var reader = new StreamReader(fileName))
            {
                string code;
                while ((code = reader.ReadLine()) != null)
                {
                    var value = reader.ReadLine();
                    int group;
                    if (value == null || !int.TryParse(code.Trim(), out group)) break;
                    pairs.Add(new KeyValuePair<int, string>(group, value.Trim()));
                }
            }

            var model = new DxfModel();
            bool inEntities = false;
            DxfPolyline open = null;
            for (int i = 0; i < pairs.Count; i++)
            {
                if (pairs[i].Key == 2 && i > 0 && pairs[i - 1].Value == "SECTION") inEntities = pairs[i].Value == "ENTITIES";
                if (pairs[i].Key != 0 || !inEntities) continue;

                var type = pairs[i].Value;
                var fields = new List<KeyValuePair<int, string>>();
                for (int j = i + 1; j < pairs.Count && pairs[j].Key != 0; j++) fields.Add(pairs[j]);

                switch (type)
                {
                    case "LINE":
                        Add(model, false, new Point3D(Get(fields, 10), Get(fields, 20), 0), new Point3D(Get(fields, 11), Get(fields, 21), 0));
                        break;
                    case "POINT":
                        Add(model, false, new Point3D(Get(fields, 10), Get(fields, 20), 0));
                        break;
                    case "LWPOLYLINE":
                        var line = new DxfPolyline { Closed = ((int)Get(fields, 70) & 1) != 0 };
                        for (int k = 0; k < fields.Count; k++)
                            if (fields[k].Key == 10 && k + 1 < fields.Count && fields[k + 1].Key == 20)
                                line.Points.Add(new Point3D(Parse(fields[k].Value), Parse(fields[k + 1].Value), 0));
                        model.Polylines.Add(line);
                        break;
                    case "POLYLINE":
                        open = new DxfPolyline { Closed = ((int)Get(fields, 70) & 1) != 0 };
                        model.Polylines.Add(open);
                        break;
                    case "VERTEX":
                        open?.Points.Add(new Point3D(Get(fields, 10), Get(fields, 20), 0));
                        break;
                    case "SEQEND":
                        open = null;
                        break;
                    case "CIRCLE":
                        AddArc(model, Get(fields, 10), Get(fields, 20), Get(fields, 40), 0, 360);
                        break;
                    case "ARC":
                        AddArc(model, Get(fields, 10), Get(fields, 20), Get(fields, 40), Get(fields, 50), Get(fields, 51));
                        break;
                }
            }
            return model;
        }

        private static void Add(DxfModel model, bool closed, params Point3D[] points)
        {
            var line = new DxfPolyline { Closed = closed };
            line.Points.AddRange(points);
            model.Polylines.Add(line);
        }

        private static void AddArc(DxfModel model, double cx, double cy, double radius, double startDegrees, double endDegrees)
        {
            if (endDegrees <= startDegrees) endDegrees += 360;
            int steps = System.Math.Max(8, (int)((endDegrees - startDegrees) / 5));
            var line = new DxfPolyline();
            for (int s = 0; s <= steps; s++)
            {
                double angle = (startDegrees + (endDegrees - startDegrees) * s / steps) * System.Math.PI / 180;
                line.Points.Add(new Point3D(cx + radius * System.Math.Cos(angle), cy + radius * System.Math.Sin(angle), 0));
            }
            model.Polylines.Add(line);
        }

        private static double Get(List<KeyValuePair<int, string>> fields, int code)
        {
            foreach (var field in fields)
                if (field.Key == code) return Parse(field.Value);
            return 0;
        }

        private static double Parse(string value)
        {
            double result;
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0;
        }
    }

    public static class DwgReader
    {
        public static DxfModel Read(string fileName)
        {
            throw new NotSupportedException("DWG drawings cannot be read here; save the drawing as DXF: " + fileName);
        }
    }
}

namespace WW.Cad.Drawing
{
    public class GraphicsConfig : ICloneable
    {
        public static readonly GraphicsConfig WhiteBackgroundCorrectForBackColor = new GraphicsConfig { ForeColor = System.Drawing.Color.Black };
        public static readonly GraphicsConfig BlackBackgroundCorrectForBackColor = new GraphicsConfig { ForeColor = System.Drawing.Color.White };

        public System.Drawing.Color ForeColor { get; set; }
        public bool UseSpatialFilters { get; set; }
        public bool ApplyLineType { get; set; }
        public short DefaultLineWeight { get; set; }
        public double DotsPerInch { get; set; }
        public bool TryDrawingTextAsText { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}

namespace WW.Cad.Drawing.GDI
{
    public class GDIGraphics3D
    {
        private readonly WW.Cad.Drawing.GraphicsConfig config;
        private DxfModel model;

        public GDIGraphics3D(WW.Cad.Drawing.GraphicsConfig config)
        {
            this.config = config;
        }

        public Matrix4D To2DTransform { get; set; } = Matrix4D.Identity;

        public void CreateDrawables(DxfModel model)
        {
            this.model = model;
        }

        public void BoundingBox(Bounds3D bounds)
        {
            bounds.Reset();
            if (model == null) return;
            foreach (var line in model.Polylines)
                foreach (var point in line.Points)
                    bounds.Update(point);
        }

        public void Draw(System.Drawing.Graphics graphics, System.Drawing.Rectangle drawingBounds)
        {
            if (model == null) return;
            graphics.SetClip(drawingBounds);
            using (var pen = new System.Drawing.Pen(config.ForeColor, System.Math.Max((short)1, config.DefaultLineWeight)))
            {
                foreach (var line in model.Polylines)
                {
                    var points = line.Points.ConvertAll(p => To2DTransform.Transform(p));
                    if (points.Count == 1)
                        graphics.FillRectangle(pen.Brush, (float)points[0].X, (float)points[0].Y, 1, 1);
                    for (int i = 1; i < points.Count; i++)
                        graphics.DrawLine(pen, (float)points[i - 1].X, (float)points[i - 1].Y, (float)points[i].X, (float)points[i].Y);
                    if (line.Closed && points.Count > 2)
                        graphics.DrawLine(pen, (float)points[points.Count - 1].X, (float)points[points.Count - 1].Y, (float)points[0].X, (float)points[0].Y);
                }
            }
            graphics.ResetClip();
        }
    }
}
