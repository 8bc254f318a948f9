/*
 * Holds a color and four boolean flags, and defines two kinds of equality for them. The operators
 * and Equals(object) compare color channels after scaling each one to 0–255 and truncating it to a
 * byte. Equals(ColorState) and GetHashCode use the color's own Equals and hash instead.
 */
using System;
using Torverex.Scripting.Compatibility;

namespace SympholightCore.Context
{
    struct ColorState : IEquatable<ColorState>
    {
        public ProPhotoColor Color;

        public bool FirstFlag;

        public bool SecondFlag;

        public bool ThirdFlag;

        public bool FourthFlag;

        public static bool operator ==(ColorState left, ColorState right)
        {
            // Each channel is multiplied by 255 and truncated, so 0.5 and 0.501 both give 127 and
            // compare equal, while 0.5 and 0.503 give 127 and 128 and differ.
            bool equal = ((byte)(left.Color.A * 255f) == (byte)(right.Color.A * 255f) && (byte)(left.Color.R * 255f) == (byte)(right.Color.R * 255f) && (byte)(left.Color.G * 255f) == (byte)(right.Color.G * 255f) && (byte)(left.Color.B * 255f) == (byte)(right.Color.B * 255f) && left.FirstFlag == right.FirstFlag && left.SecondFlag == right.SecondFlag && left.ThirdFlag == right.ThirdFlag && left.FourthFlag == right.FourthFlag);
            return equal;
        }

        public static bool operator !=(ColorState left, ColorState right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            // Goes through the byte-quantized operator, not the exact Equals(ColorState) below.
            return obj is ColorState && this == (ColorState)obj;
        }

        public bool Equals(ColorState other)
        {
            // Compares the color with its own Equals rather than by byte channels.
            bool leadingEqual = this.Color.Equals(other.Color) && this.FirstFlag == other.FirstFlag && this.SecondFlag == other.SecondFlag && this.ThirdFlag == other.ThirdFlag;
            bool result;
            if (leadingEqual)
            {
                result = (this.FourthFlag == other.FourthFlag);
            }
            else
            {
                result = false;
            }
            return result;
        }

        public override int GetHashCode()
        {
            // Mixes in each field by multiplying the running value by 397 and XORing the next
            // field's hash, starting from the color's hash as Equals(ColorState) does.
            int num = this.Color.GetHashCode();
            num = (num * 397 ^ this.FirstFlag.GetHashCode());
            num = (num * 397 ^ this.SecondFlag.GetHashCode());
            num = (num * 397 ^ this.ThirdFlag.GetHashCode());
            return num * 397 ^ this.FourthFlag.GetHashCode();
        }
    }
}
