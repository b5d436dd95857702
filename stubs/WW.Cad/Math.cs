// Stand-in for CadLib's WW.Math (CAD library, not served): the points, bounds and 4x4 transforms the DXF renderer uses.
// Transforms act on column vectors: (A * B) applied to p is A applied to (B applied to p).
namespace WW.Math
{
    public struct Point3D
    {
        public double X;
        public double Y;
        public double Z;

        public Point3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    public class Bounds3D
    {
        public Point3D Corner1 { get; private set; }
        public Point3D Corner2 { get; private set; }
        public bool Initialized { get; private set; }

        public void Update(Point3D point)
        {
            if (!Initialized)
            {
                Corner1 = Corner2 = point;
                Initialized = true;
                return;
            }
            Corner1 = new Point3D(System.Math.Min(Corner1.X, point.X), System.Math.Min(Corner1.Y, point.Y), System.Math.Min(Corner1.Z, point.Z));
            Corner2 = new Point3D(System.Math.Max(Corner2.X, point.X), System.Math.Max(Corner2.Y, point.Y), System.Math.Max(Corner2.Z, point.Z));
        }

        public void Reset()
        {
            Initialized = false;
            Corner1 = Corner2 = new Point3D();
        }
    }

    public struct Matrix4D
    {
        private readonly double[,] m;

        internal Matrix4D(double[,] m)
        {
            this.m = m;
        }

        public static Matrix4D Identity
        {
            get { return new Matrix4D(new double[,] { { 1, 0, 0, 0 }, { 0, 1, 0, 0 }, { 0, 0, 1, 0 }, { 0, 0, 0, 1 } }); }
        }

        public static Matrix4D operator *(Matrix4D a, Matrix4D b)
        {
            var r = new double[4, 4];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i, j] += a.m[i, k] * b.m[k, j];
            return new Matrix4D(r);
        }

        public Point3D Transform(Point3D p)
        {
            var t = m ?? Identity.m;
            double w = t[3, 0] * p.X + t[3, 1] * p.Y + t[3, 2] * p.Z + t[3, 3];
            if (w == 0) w = 1;
            return new Point3D(
                (t[0, 0] * p.X + t[0, 1] * p.Y + t[0, 2] * p.Z + t[0, 3]) / w,
                (t[1, 0] * p.X + t[1, 1] * p.Y + t[1, 2] * p.Z + t[1, 3]) / w,
                (t[2, 0] * p.X + t[2, 1] * p.Y + t[2, 2] * p.Z + t[2, 3]) / w);
        }
    }

    public static class Transformation4D
    {
        public static Matrix4D Translation(double x, double y, double z)
        {
            return new Matrix4D(new double[,] { { 1, 0, 0, x }, { 0, 1, 0, y }, { 0, 0, 1, z }, { 0, 0, 0, 1 } });
        }

        public static Matrix4D Scaling(double scale)
        {
            return Scaling(scale, scale, scale);
        }

        public static Matrix4D Scaling(double x, double y, double z)
        {
            return new Matrix4D(new double[,] { { x, 0, 0, 0 }, { 0, y, 0, 0 }, { 0, 0, z, 0 }, { 0, 0, 0, 1 } });
        }
    }
}
