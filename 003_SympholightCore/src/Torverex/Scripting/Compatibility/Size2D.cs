using System;
using System.Globalization;

namespace Torverex.Scripting.Compatibility
{
    /// <summary>
    /// A size in whole units, width by height.
    /// </summary>
    [Serializable]
    public struct Size2D : IEquatable<Size2D>
    {
        public static readonly Size2D Empty = new Size2D();

        public int Width;
        public int Height;

        public Size2D(int width, int height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Whether this is the empty size (<see cref="Empty"/>).
        /// </summary>
        public bool IsEmpty => Equals(Empty);

        public bool Equals(Size2D other)
        {
            return Width == other.Width && Height == other.Height;
        }

        public override bool Equals(object obj)
        {
            return obj is Size2D && Equals((Size2D)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = Width.GetHashCode();
                hash = (hash * 397) ^ Height.GetHashCode();
                return hash;
            }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0};{1}", Width, Height);
        }

        /// <summary>
        /// The size as a vector: the width as X, the height as Y.
        /// </summary>
        public static explicit operator Vector2D(Size2D size)
        {
            return new Vector2D(size.Width, size.Height);
        }

        public static bool operator ==(Size2D left, Size2D right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Size2D left, Size2D right)
        {
            return !left.Equals(right);
        }
    }
}
