/*
 * The scene's own vector types: plain float fields, the layout the vertex and constant buffers
 * take, with the arithmetic done by SharpDX.Mathematics.
 */
using System.Globalization;
using System.Runtime.InteropServices;

namespace ZENRITIX.Framework.Graphics
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct Vector2
    {
        public float X;
        public float Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public static implicit operator SharpDX.Vector2(Vector2 v) { return new SharpDX.Vector2(v.X, v.Y); }
        public static implicit operator Vector2(SharpDX.Vector2 v) { return new Vector2(v.X, v.Y); }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public static readonly Vector3 Zero = new Vector3(0, 0, 0);
        public static readonly Vector3 Up = new Vector3(0, 1, 0);

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public float Length()
        {
            return ((SharpDX.Vector3)this).Length();
        }

        public void Normalize()
        {
            SharpDX.Vector3 v = this;
            v.Normalize();
            this = v;
        }

        public static Vector3 Cross(Vector3 left, Vector3 right)
        {
            return SharpDX.Vector3.Cross(left, right);
        }

        public static Vector3 TransformCoordinate(Vector3 coordinate, Matrix transform)
        {
            return SharpDX.Vector3.TransformCoordinate(coordinate, transform);
        }

        public static Vector3 operator +(Vector3 left, Vector3 right) { return new Vector3(left.X + right.X, left.Y + right.Y, left.Z + right.Z); }
        public static Vector3 operator -(Vector3 left, Vector3 right) { return new Vector3(left.X - right.X, left.Y - right.Y, left.Z - right.Z); }
        public static Vector3 operator -(Vector3 value) { return new Vector3(-value.X, -value.Y, -value.Z); }
        public static Vector3 operator *(Vector3 value, float scale) { return new Vector3(value.X * scale, value.Y * scale, value.Z * scale); }
        public static Vector3 operator *(float scale, Vector3 value) { return value * scale; }
        public static bool operator ==(Vector3 left, Vector3 right) { return left.X == right.X && left.Y == right.Y && left.Z == right.Z; }
        public static bool operator !=(Vector3 left, Vector3 right) { return !(left == right); }

        public override bool Equals(object obj)
        {
            return obj is Vector3 && this == (Vector3)obj;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "X:{0} Y:{1} Z:{2}", X, Y, Z);
        }

        public static implicit operator SharpDX.Vector3(Vector3 v) { return new SharpDX.Vector3(v.X, v.Y, v.Z); }
        public static implicit operator Vector3(SharpDX.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct Vector4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Vector4(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct Quaternion
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public static readonly Quaternion Identity = new Quaternion(0, 0, 0, 1);

        public Quaternion(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public static Quaternion RotationYawPitchRoll(float yaw, float pitch, float roll)
        {
            return SharpDX.Quaternion.RotationYawPitchRoll(yaw, pitch, roll);
        }

        public static Quaternion operator *(Quaternion left, Quaternion right)
        {
            return (SharpDX.Quaternion)left * (SharpDX.Quaternion)right;
        }

        public static implicit operator SharpDX.Quaternion(Quaternion q) { return new SharpDX.Quaternion(q.X, q.Y, q.Z, q.W); }
        public static implicit operator Quaternion(SharpDX.Quaternion q) { return new Quaternion(q.X, q.Y, q.Z, q.W); }
    }
}
