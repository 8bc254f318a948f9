using System;
using System.Globalization;

namespace Torverex.Scripting.Compatibility
{
    /// <summary>
    /// The four border widths of a rectangle.
    /// </summary>
    [Serializable]
    public struct Thickness2D : IEquatable<Thickness2D>
    {
        public static readonly Thickness2D Empty = new Thickness2D();

        public double Left;
        public double Top;
        public double Right;
        public double Bottom;

        public Thickness2D(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public bool Equals(Thickness2D other)
        {
            return Left == other.Left && Top == other.Top && Right == other.Right && Bottom == other.Bottom;
        }

        public override bool Equals(object obj)
        {
            return obj is Thickness2D && Equals((Thickness2D)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = Left.GetHashCode();
                hash = (hash * 397) ^ Top.GetHashCode();
                hash = (hash * 397) ^ Right.GetHashCode();
                hash = (hash * 397) ^ Bottom.GetHashCode();
                return hash;
            }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0};{1};{2};{3}", Left, Top, Right, Bottom);
        }

        public static bool operator ==(Thickness2D left, Thickness2D right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Thickness2D left, Thickness2D right)
        {
            return !left.Equals(right);
        }
    }
}
