/*
 * The scene's own 4x4 row-major matrix (row vectors, as in Direct3D): sixteen float fields, the
 * layout the constant buffers take, with the arithmetic done by SharpDX.Mathematics.
 */
using System.Runtime.InteropServices;

namespace ZENRITIX.Framework.Graphics
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public static readonly Matrix Identity = SharpDX.Matrix.Identity;

        public static Matrix PerspectiveFovLH(float fov, float aspect, float znear, float zfar) { return SharpDX.Matrix.PerspectiveFovLH(fov, aspect, znear, zfar); }
        public static Matrix LookAtLH(Vector3 eye, Vector3 target, Vector3 up) { return SharpDX.Matrix.LookAtLH(eye, target, up); }
        public static Matrix OrthoLH(float width, float height, float znear, float zfar) { return SharpDX.Matrix.OrthoLH(width, height, znear, zfar); }
        public static Matrix Scaling(float scale) { return SharpDX.Matrix.Scaling(scale); }
        public static Matrix Scaling(float x, float y, float z) { return SharpDX.Matrix.Scaling(x, y, z); }
        public static Matrix Scaling(Vector3 scale) { return SharpDX.Matrix.Scaling(scale); }
        public static Matrix RotationX(float angle) { return SharpDX.Matrix.RotationX(angle); }
        public static Matrix RotationY(float angle) { return SharpDX.Matrix.RotationY(angle); }
        public static Matrix RotationZ(float angle) { return SharpDX.Matrix.RotationZ(angle); }
        public static Matrix RotationQuaternion(Quaternion rotation) { return SharpDX.Matrix.RotationQuaternion(rotation); }
        public static Matrix Translation(Vector3 value) { return SharpDX.Matrix.Translation(value); }
        public static Matrix Translation(float x, float y, float z) { return SharpDX.Matrix.Translation(x, y, z); }
        public static Matrix Transpose(Matrix value) { return SharpDX.Matrix.Transpose(value); }
        public static Matrix Invert(Matrix value) { return SharpDX.Matrix.Invert(value); }
        public static Matrix Multiply(Matrix left, Matrix right) { return (SharpDX.Matrix)left * (SharpDX.Matrix)right; }
        public static Matrix operator *(Matrix left, Matrix right) { return Multiply(left, right); }
        public static Matrix operator *(Matrix left, SharpDX.Matrix right) { return Multiply(left, right); }

        public static implicit operator SharpDX.Matrix(Matrix m)
        {
            return new SharpDX.Matrix(new[] { m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24, m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44 });
        }

        public static implicit operator Matrix(SharpDX.Matrix m)
        {
            return new Matrix
            {
                M11 = m.M11, M12 = m.M12, M13 = m.M13, M14 = m.M14,
                M21 = m.M21, M22 = m.M22, M23 = m.M23, M24 = m.M24,
                M31 = m.M31, M32 = m.M32, M33 = m.M33, M34 = m.M34,
                M41 = m.M41, M42 = m.M42, M43 = m.M43, M44 = m.M44
            };
        }
    }

    public static class MathUtil
    {
        public static float DegreesToRadians(float degree)
        {
            return SharpDX.MathUtil.DegreesToRadians(degree);
        }
    }

    public struct BoundingBox
    {
        public Vector3 Minimum;
        public Vector3 Maximum;

        public BoundingBox(Vector3 minimum, Vector3 maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public static BoundingBox FromPoints(Vector3[] points)
        {
            SharpDX.BoundingBox box = SharpDX.BoundingBox.FromPoints(System.Array.ConvertAll(points, p => (SharpDX.Vector3)p));
            return new BoundingBox(box.Minimum, box.Maximum);
        }
    }

    public struct BoundingFrustum
    {
        private readonly SharpDX.BoundingFrustum frustum;

        public BoundingFrustum(Matrix matrix)
        {
            frustum = new SharpDX.BoundingFrustum(matrix);
        }

        public Vector3[] GetCorners()
        {
            return System.Array.ConvertAll(frustum.GetCorners(), c => (Vector3)c);
        }
    }
}
