using System;
using System.Globalization;

namespace Torverex.Scripting.Compatibility
{
    /// <summary>
    /// A point or direction in space.
    /// </summary>
    [Serializable]
    public struct Vector3D : IEquatable<Vector3D>
    {
        public static readonly Vector3D Empty = new Vector3D();

        public double X;
        public double Y;
        public double Z;

        public Vector3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Reads the form written by <see cref="ToString"/>: the coordinates separated by ';'.
        /// </summary>
        public static bool TryCreateVector3DFromString(string value, out Vector3D result)
        {
            result = Empty;
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            var parts = value.Split(';');
            if (parts.Length != 3)
            {
                return false;
            }

            var coordinates = new double[3];
            for (int i = 0; i < parts.Length; i++)
            {
                if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out coordinates[i]))
                {
                    return false;
                }
            }

            result = new Vector3D(coordinates[0], coordinates[1], coordinates[2]);
            return true;
        }

        public bool Equals(Vector3D other)
        {
            return X == other.X && Y == other.Y && Z == other.Z;
        }

        public override bool Equals(object obj)
        {
            return obj is Vector3D && Equals((Vector3D)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = X.GetHashCode();
                hash = (hash * 397) ^ Y.GetHashCode();
                hash = (hash * 397) ^ Z.GetHashCode();
                return hash;
            }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0};{1};{2}", X, Y, Z);
        }

        public static Vector3D operator +(Vector3D left, Vector3D right)
        {
            return new Vector3D(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
        }

        public static Vector3D operator /(Vector3D vector, double divisor)
        {
            return new Vector3D(vector.X / divisor, vector.Y / divisor, vector.Z / divisor);
        }

        public static bool operator ==(Vector3D left, Vector3D right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Vector3D left, Vector3D right)
        {
            return !left.Equals(right);
        }
    }
}
