using System;
using System.Globalization;

namespace Torverex.Scripting.Compatibility
{
    /// <summary>
    /// A size in space, width by height by depth.
    /// </summary>
    [Serializable]
    public struct Size3D : IEquatable<Size3D>
    {
        public static readonly Size3D Empty = new Size3D();

        public double Width;
        public double Height;
        public double Depth;

        public Size3D(double width, double height, double depth)
        {
            Width = width;
            Height = height;
            Depth = depth;
        }

        public bool Equals(Size3D other)
        {
            return Width == other.Width && Height == other.Height && Depth == other.Depth;
        }

        public override bool Equals(object obj)
        {
            return obj is Size3D && Equals((Size3D)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = Width.GetHashCode();
                hash = (hash * 397) ^ Height.GetHashCode();
                hash = (hash * 397) ^ Depth.GetHashCode();
                return hash;
            }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0};{1};{2}", Width, Height, Depth);
        }

        public static bool operator ==(Size3D left, Size3D right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Size3D left, Size3D right)
        {
            return !left.Equals(right);
        }
    }
}
