using System;
using System.Globalization;

namespace Torverex.Scripting.Compatibility
{
    /// <summary>
    /// A point or direction in the plane.
    /// </summary>
    [Serializable]
    public struct Vector2D : IEquatable<Vector2D>
    {
        public static readonly Vector2D Empty = new Vector2D();

        public double X;
        public double Y;

        public Vector2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Reads the form written by <see cref="ToString"/>: the coordinates separated by ';'.
        /// </summary>
        public static bool TryCreateVector2DFromString(string value, out Vector2D result)
        {
            result = Empty;
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            var parts = value.Split(';');
            if (parts.Length != 2)
            {
                return false;
            }

            var coordinates = new double[2];
            for (int i = 0; i < parts.Length; i++)
            {
                if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out coordinates[i]))
                {
                    return false;
                }
            }

            result = new Vector2D(coordinates[0], coordinates[1]);
            return true;
        }

        public bool Equals(Vector2D other)
        {
            return X == other.X && Y == other.Y;
        }

        public override bool Equals(object obj)
        {
            return obj is Vector2D && Equals((Vector2D)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = X.GetHashCode();
                hash = (hash * 397) ^ Y.GetHashCode();
                return hash;
            }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0};{1}", X, Y);
        }

        public static Vector2D operator +(Vector2D left, Vector2D right)
        {
            return new Vector2D(left.X + right.X, left.Y + right.Y);
        }

        public static Vector2D operator /(Vector2D vector, double divisor)
        {
            return new Vector2D(vector.X / divisor, vector.Y / divisor);
        }

        public static bool operator ==(Vector2D left, Vector2D right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Vector2D left, Vector2D right)
        {
            return !left.Equals(right);
        }
    }
}
