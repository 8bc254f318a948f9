// Compile-only stand-in for WaveEngine's maths types (WaveEngine.Common.Math): vectors, quaternion,
// matrix, ray and bounding volumes, with the members the authoring tool uses, computed for real.
using System;

namespace WaveEngine.Common.Math
{
    /// <summary>A vector of two floats.</summary>
    public struct Vector2 : IEquatable<Vector2>
    {
        public float X;
        public float Y;

        public Vector2(float value) { X = value; Y = value; }

        public Vector2(float x, float y) { X = x; Y = y; }

        public static Vector2 Zero => new Vector2(0);

        public static Vector2 One => new Vector2(1);

        public float Length() => (float)System.Math.Sqrt(X * X + Y * Y);

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.X + b.X, a.Y + b.Y);

        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.X - b.X, a.Y - b.Y);

        public static Vector2 operator -(Vector2 a) => new Vector2(-a.X, -a.Y);

        public static Vector2 operator *(Vector2 a, float s) => new Vector2(a.X * s, a.Y * s);

        public static Vector2 operator *(float s, Vector2 a) => a * s;

        public static Vector2 operator /(Vector2 a, float s) => new Vector2(a.X / s, a.Y / s);

        public static bool operator ==(Vector2 a, Vector2 b) => a.Equals(b);

        public static bool operator !=(Vector2 a, Vector2 b) => !a.Equals(b);

        public bool Equals(Vector2 other) => X == other.X && Y == other.Y;

        public override bool Equals(object obj) => obj is Vector2 v && Equals(v);

        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() << 7);

        public override string ToString() => "X:" + X + " Y:" + Y;
    }

    /// <summary>A vector of three floats.</summary>
    public struct Vector3 : IEquatable<Vector3>
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float value) { X = value; Y = value; Z = value; }

        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

        public Vector3(Vector2 value, float z) { X = value.X; Y = value.Y; Z = z; }

        public static Vector3 Zero => new Vector3(0);

        public static Vector3 One => new Vector3(1);

        public static Vector3 UnitX => new Vector3(1, 0, 0);

        public static Vector3 UnitY => new Vector3(0, 1, 0);

        public static Vector3 UnitZ => new Vector3(0, 0, 1);

        public static Vector3 Up => new Vector3(0, 1, 0);

        public static Vector3 Down => new Vector3(0, -1, 0);

        public static Vector3 Forward => new Vector3(0, 0, -1);

        public static Vector3 Backward => new Vector3(0, 0, 1);

        public static Vector3 Left => new Vector3(-1, 0, 0);

        public static Vector3 Right => new Vector3(1, 0, 0);

        public float Length() => (float)System.Math.Sqrt(LengthSquared());

        public float LengthSquared() => X * X + Y * Y + Z * Z;

        public void Normalize()
        {
            float length = Length();
            if (length > 0)
            {
                X /= length;
                Y /= length;
                Z /= length;
            }
        }

        public static Vector3 Normalize(Vector3 value)
        {
            value.Normalize();
            return value;
        }

        public static float Dot(Vector3 a, Vector3 b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        public static Vector3 Cross(Vector3 a, Vector3 b) =>
            new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

        public static float Distance(Vector3 a, Vector3 b) => (a - b).Length();

        public static float DistanceSquared(Vector3 a, Vector3 b) => (a - b).LengthSquared();

        public static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(System.Math.Min(a.X, b.X), System.Math.Min(a.Y, b.Y), System.Math.Min(a.Z, b.Z));

        public static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(System.Math.Max(a.X, b.X), System.Math.Max(a.Y, b.Y), System.Math.Max(a.Z, b.Z));

        public static Vector3 Lerp(Vector3 a, Vector3 b, float amount) => a + (b - a) * amount;

        /// <summary>Transforms the position by the matrix (row vectors, translation in row 4).</summary>
        public static Vector3 Transform(Vector3 p, Matrix m) => new Vector3(
            p.X * m.M11 + p.Y * m.M21 + p.Z * m.M31 + m.M41,
            p.X * m.M12 + p.Y * m.M22 + p.Z * m.M32 + m.M42,
            p.X * m.M13 + p.Y * m.M23 + p.Z * m.M33 + m.M43);

        /// <summary>Rotates the vector by the quaternion.</summary>
        public static Vector3 Transform(Vector3 v, Quaternion q) => Transform(v, Matrix.CreateFromQuaternion(q));

        public static Vector3 TransformNormal(Vector3 n, Matrix m) => new Vector3(
            n.X * m.M11 + n.Y * m.M21 + n.Z * m.M31,
            n.X * m.M12 + n.Y * m.M22 + n.Z * m.M32,
            n.X * m.M13 + n.Y * m.M23 + n.Z * m.M33);

        /// <summary>Rotates the point around the center by the yaw/pitch/roll angles (radians) given in rotation.</summary>
        public static Vector3 RotateAround(Vector3 point, Vector3 center, Vector3 rotation) =>
            Transform(point - center, Matrix.CreateFromYawPitchRoll(rotation.Y, rotation.X, rotation.Z)) + center;

        /// <summary>Rotates the point around the center by the quaternion.</summary>
        public static Vector3 RotateAround(Vector3 point, Vector3 center, Quaternion rotation) =>
            Transform(point - center, rotation) + center;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public static Vector3 operator -(Vector3 a) => new Vector3(-a.X, -a.Y, -a.Z);

        public static Vector3 operator *(Vector3 a, Vector3 b) => new Vector3(a.X * b.X, a.Y * b.Y, a.Z * b.Z);

        public static Vector3 operator *(Vector3 a, float s) => new Vector3(a.X * s, a.Y * s, a.Z * s);

        public static Vector3 operator *(float s, Vector3 a) => a * s;

        public static Vector3 operator /(Vector3 a, float s) => new Vector3(a.X / s, a.Y / s, a.Z / s);

        public static Vector3 operator /(Vector3 a, Vector3 b) => new Vector3(a.X / b.X, a.Y / b.Y, a.Z / b.Z);

        public static bool operator ==(Vector3 a, Vector3 b) => a.Equals(b);

        public static bool operator !=(Vector3 a, Vector3 b) => !a.Equals(b);

        public bool Equals(Vector3 other) => X == other.X && Y == other.Y && Z == other.Z;

        public static bool Equals(Vector3 a, Vector3 b) => a.Equals(b);

        public override bool Equals(object obj) => obj is Vector3 v && Equals(v);

        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() << 7) ^ (Z.GetHashCode() << 14);

        public override string ToString() => "X:" + X + " Y:" + Y + " Z:" + Z;
    }

    /// <summary>A rotation.</summary>
    public struct Quaternion : IEquatable<Quaternion>
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Quaternion(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }

        public static Quaternion Identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion CreateFromYawPitchRoll(float yaw, float pitch, float roll)
        {
            float sr = (float)System.Math.Sin(roll / 2), cr = (float)System.Math.Cos(roll / 2);
            float sp = (float)System.Math.Sin(pitch / 2), cp = (float)System.Math.Cos(pitch / 2);
            float sy = (float)System.Math.Sin(yaw / 2), cy = (float)System.Math.Cos(yaw / 2);
            return new Quaternion(
                cy * sp * cr + sy * cp * sr,
                sy * cp * cr - cy * sp * sr,
                cy * cp * sr - sy * sp * cr,
                cy * cp * cr + sy * sp * sr);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.W * b.X + a.X * b.W + a.Y * b.Z - a.Z * b.Y,
            a.W * b.Y - a.X * b.Z + a.Y * b.W + a.Z * b.X,
            a.W * b.Z + a.X * b.Y - a.Y * b.X + a.Z * b.W,
            a.W * b.W - a.X * b.X - a.Y * b.Y - a.Z * b.Z);

        public static bool operator ==(Quaternion a, Quaternion b) => a.Equals(b);

        public static bool operator !=(Quaternion a, Quaternion b) => !a.Equals(b);

        public bool Equals(Quaternion other) => X == other.X && Y == other.Y && Z == other.Z && W == other.W;

        public override bool Equals(object obj) => obj is Quaternion q && Equals(q);

        public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode() ^ W.GetHashCode();
    }

    /// <summary>A 4x4 matrix (row vectors, translation in row 4).</summary>
    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public static Matrix Identity => new Matrix { M11 = 1, M22 = 1, M33 = 1, M44 = 1 };

        public Vector3 Translation
        {
            get => new Vector3(M41, M42, M43);
            set { M41 = value.X; M42 = value.Y; M43 = value.Z; }
        }

        public Vector3 Forward => new Vector3(-M31, -M32, -M33);

        public Vector3 Up => new Vector3(M21, M22, M23);

        public Vector3 Right => new Vector3(M11, M12, M13);

        public static Matrix CreateTranslation(Vector3 position)
        {
            Matrix m = Identity;
            m.Translation = position;
            return m;
        }

        public static Matrix CreateTranslation(float x, float y, float z) => CreateTranslation(new Vector3(x, y, z));

        public static Matrix CreateScale(Vector3 scale) => new Matrix { M11 = scale.X, M22 = scale.Y, M33 = scale.Z, M44 = 1 };

        public static Matrix CreateScale(float scale) => CreateScale(new Vector3(scale));

        public static Matrix CreateRotationX(float radians)
        {
            float c = (float)System.Math.Cos(radians), s = (float)System.Math.Sin(radians);
            Matrix m = Identity;
            m.M22 = c; m.M23 = s; m.M32 = -s; m.M33 = c;
            return m;
        }

        public static Matrix CreateRotationY(float radians)
        {
            float c = (float)System.Math.Cos(radians), s = (float)System.Math.Sin(radians);
            Matrix m = Identity;
            m.M11 = c; m.M13 = -s; m.M31 = s; m.M33 = c;
            return m;
        }

        public static Matrix CreateRotationZ(float radians)
        {
            float c = (float)System.Math.Cos(radians), s = (float)System.Math.Sin(radians);
            Matrix m = Identity;
            m.M11 = c; m.M12 = s; m.M21 = -s; m.M22 = c;
            return m;
        }

        public static Matrix CreateFromQuaternion(Quaternion q)
        {
            float xx = q.X * q.X, yy = q.Y * q.Y, zz = q.Z * q.Z;
            float xy = q.X * q.Y, zw = q.Z * q.W, zx = q.Z * q.X, yw = q.Y * q.W, yz = q.Y * q.Z, xw = q.X * q.W;
            Matrix m = Identity;
            m.M11 = 1 - 2 * (yy + zz); m.M12 = 2 * (xy + zw); m.M13 = 2 * (zx - yw);
            m.M21 = 2 * (xy - zw); m.M22 = 1 - 2 * (zz + xx); m.M23 = 2 * (yz + xw);
            m.M31 = 2 * (zx + yw); m.M32 = 2 * (yz - xw); m.M33 = 1 - 2 * (yy + xx);
            return m;
        }

        public static Matrix CreateFromYawPitchRoll(float yaw, float pitch, float roll) =>
            CreateFromQuaternion(Quaternion.CreateFromYawPitchRoll(yaw, pitch, roll));

        public static Matrix CreateLookAt(Vector3 position, Vector3 target, Vector3 up)
        {
            Vector3 z = Vector3.Normalize(position - target);
            Vector3 x = Vector3.Normalize(Vector3.Cross(up, z));
            Vector3 y = Vector3.Cross(z, x);
            return new Matrix
            {
                M11 = x.X, M12 = y.X, M13 = z.X,
                M21 = x.Y, M22 = y.Y, M23 = z.Y,
                M31 = x.Z, M32 = y.Z, M33 = z.Z,
                M41 = -Vector3.Dot(x, position), M42 = -Vector3.Dot(y, position), M43 = -Vector3.Dot(z, position), M44 = 1
            };
        }

        public static Matrix CreateOrthographic(float width, float height, float near, float far) => new Matrix
        {
            M11 = 2 / width, M22 = 2 / height, M33 = 1 / (near - far), M43 = near / (near - far), M44 = 1
        };

        public static Matrix operator *(Matrix a, Matrix b)
        {
            float[] x = a.ToArray(), y = b.ToArray(), r = new float[16];
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    for (int k = 0; k < 4; k++)
                    {
                        r[i * 4 + j] += x[i * 4 + k] * y[k * 4 + j];
                    }
                }
            }
            return FromArray(r);
        }

        /// <summary>The inverse of the matrix (Gauss-Jordan elimination).</summary>
        public static Matrix Invert(Matrix matrix)
        {
            float[] a = matrix.ToArray(), inv = Identity.ToArray();
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int r = c + 1; r < 4; r++)
                {
                    if (System.Math.Abs(a[r * 4 + c]) > System.Math.Abs(a[p * 4 + c])) p = r;
                }
                for (int k = 0; k < 4; k++)
                {
                    float t = a[c * 4 + k]; a[c * 4 + k] = a[p * 4 + k]; a[p * 4 + k] = t;
                    t = inv[c * 4 + k]; inv[c * 4 + k] = inv[p * 4 + k]; inv[p * 4 + k] = t;
                }
                float d = a[c * 4 + c];
                for (int k = 0; k < 4; k++) { a[c * 4 + k] /= d; inv[c * 4 + k] /= d; }
                for (int r = 0; r < 4; r++)
                {
                    if (r == c) continue;
                    float f = a[r * 4 + c];
                    for (int k = 0; k < 4; k++) { a[r * 4 + k] -= f * a[c * 4 + k]; inv[r * 4 + k] -= f * inv[c * 4 + k]; }
                }
            }
            return FromArray(inv);
        }

        private float[] ToArray() => new[] { M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44 };

        private static Matrix FromArray(float[] v) => new Matrix
        {
            M11 = v[0], M12 = v[1], M13 = v[2], M14 = v[3], M21 = v[4], M22 = v[5], M23 = v[6], M24 = v[7],
            M31 = v[8], M32 = v[9], M33 = v[10], M34 = v[11], M41 = v[12], M42 = v[13], M43 = v[14], M44 = v[15]
        };
    }

    /// <summary>A ray from a position in a direction.</summary>
    public struct Ray
    {
        public Vector3 Position;
        public Vector3 Direction;

        public Ray(Vector3 position, Vector3 direction) { Position = position; Direction = direction; }

        /// <summary>The distance along the ray to the box, or null when the ray misses it (slab test).</summary>
        public float? Intersects(BoundingBox box)
        {
            float tmin = float.MinValue, tmax = float.MaxValue;
            float[] o = { Position.X, Position.Y, Position.Z }, d = { Direction.X, Direction.Y, Direction.Z };
            float[] lo = { box.Min.X, box.Min.Y, box.Min.Z }, hi = { box.Max.X, box.Max.Y, box.Max.Z };
            for (int i = 0; i < 3; i++)
            {
                if (System.Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return null;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                tmin = System.Math.Max(tmin, System.Math.Min(t1, t2));
                tmax = System.Math.Min(tmax, System.Math.Max(t1, t2));
                if (tmin > tmax) return null;
            }
            return tmax < 0 ? (float?)null : System.Math.Max(tmin, 0);
        }
    }

    /// <summary>An axis-aligned box.</summary>
    public struct BoundingBox
    {
        public Vector3 Min;
        public Vector3 Max;

        public BoundingBox(Vector3 min, Vector3 max) { Min = min; Max = max; }

        public bool Intersects(BoundingBox other) =>
            Min.X <= other.Max.X && Max.X >= other.Min.X && Min.Y <= other.Max.Y && Max.Y >= other.Min.Y && Min.Z <= other.Max.Z && Max.Z >= other.Min.Z;

        public static BoundingBox CreateMerged(BoundingBox a, BoundingBox b) => new BoundingBox(Vector3.Min(a.Min, b.Min), Vector3.Max(a.Max, b.Max));
    }

    /// <summary>A box with a center, half extents and an orientation.</summary>
    public struct BoundingOrientedBox
    {
        public Vector3 Center;
        public Vector3 HalfExtent;
        public Quaternion Orientation;

        public BoundingOrientedBox(Vector3 center, Vector3 halfExtent, Quaternion orientation)
        {
            Center = center;
            HalfExtent = halfExtent;
            Orientation = orientation;
        }

        public static BoundingOrientedBox CreateFromBoundingBox(BoundingBox box) =>
            new BoundingOrientedBox((box.Min + box.Max) / 2, (box.Max - box.Min) / 2, Quaternion.Identity);

        /// <summary>The distance along the ray to the box, or null when the ray misses it (tested in the box's frame).</summary>
        public float? Intersects(ref Ray ray)
        {
            Matrix toBox = Matrix.Invert(Matrix.CreateFromQuaternion(Orientation));
            var local = new Ray(Vector3.Transform(ray.Position - Center, toBox), Vector3.TransformNormal(ray.Direction, toBox));
            return local.Intersects(new BoundingBox(-HalfExtent, HalfExtent));
        }
    }

    /// <summary>Maths helpers.</summary>
    public static class MathHelper
    {
        public const float Pi = (float)System.Math.PI;
        public const float PiOver2 = (float)(System.Math.PI / 2);
        public const float PiOver4 = (float)(System.Math.PI / 4);
        public const float TwoPi = (float)(System.Math.PI * 2);

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;

        public static float ToRadians(float degrees) => degrees * Pi / 180;

        public static float ToDegrees(float radians) => radians * 180 / Pi;
    }
}
