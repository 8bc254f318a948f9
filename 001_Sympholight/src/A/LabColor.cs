/*
 * Reads a Lab color descriptor from a binary stream, checks its three channels against fixed
 * bounds and converts it to a ProPhotoColor. Read collects key/value pairs, requires the
 * Luminance, A and B keys, and builds the color through the range-checked constructor. IQ chains
 * ToXyz, which undoes the Lab encoding against a stored reference white, with ToRgb, which applies
 * a linear matrix and clamps each channel before casting it to a byte.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using Torverex.Scripting.Compatibility;
using Sympholight.Common.Utils;
using Sympholight.PropertyEditor.ValueEditors.GradientEditor.Photoshop;

namespace A
{
    internal sealed class LabColor : DescriptorColor
    {
        /// <summary>
        /// Intermediate value passed only from ToXyz to ToRgb; its fields cannot change after
        /// construction.
        /// </summary>
        private struct XyzColor
        {
            internal readonly double X;
            internal readonly double Y;
            internal readonly double Z;

            internal XyzColor(double x, double y, double z)
            {
                this.X = x;
                this.Y = y;
                this.Z = z;
            }
        }

        private readonly double luminance;
        private readonly double aAxis;
        private readonly double bAxis;

        /// <summary>
        /// Each channel is checked against its own lower and upper bound before any field is set,
        /// so a rejected value leaves no partly built object; a value equal to a bound is accepted.
        /// </summary>
        internal LabColor(double luminance, double a, double b)
        {
            if (OF.iqe(67199) > luminance || OF.iqe(67207) < luminance)
            {
                throw new ArgumentOutOfRangeException(MF.IQ(150459), MF.IQ(150478));
            }
            if (OF.iqe(67215) > a || OF.iqe(67223) < a)
            {
                throw new ArgumentOutOfRangeException(MF.IQ(150559), MF.IQ(150562));
            }
            if (OF.iqe(67231) > b || OF.iqe(67239) < b)
            {
                throw new ArgumentOutOfRangeException(MF.IQ(150649), MF.IQ(150652));
            }

            this.luminance = luminance;
            this.aAxis = a;
            this.bAxis = b;
        }

        /// <summary>
        /// Per-axis multipliers applied at the end of ToXyz; cubeThreshold and linearSlope pick and
        /// compute the linear branch for each axis.
        /// </summary>
        private static readonly XyzColor referenceWhite = new XyzColor(OF.iqe(67247), OF.iqe(67255), OF.iqe(67263));
        private static readonly double cubeThreshold = OF.iqe(67271);
        private static readonly double linearSlope = OF.iqe(67279);

        public double Luminance
        {
            get { return luminance; }
        }
        public double A
        {
            get { return aAxis; }
        }
        public double B
        {
            get { return bAxis; }
        }

        public override string ToString()
        {
            return String.Format(MF.IQ(149880), Luminance, A, B);
        }

        internal static LabColor Read(BinaryReader reader)
        {
            LabColor result = null;

            int count = GrdDescriptorReader.ReadInt32(reader);
            // offset steps back from the position after the count, and every error message below
            // reports it.
            Int64 offset = reader.BaseStream.Position - OF.IQ(66871);

            if (OF.IQ(66875) == count)
            {
                Dictionary<DescriptorKey, object> values = new Dictionary<DescriptorKey, object>();
                // Runs while i stays below count, with its start and step taken from OF.IQ; each
                // pass consumes one key followed by its value.
                for (int i = OF.IQ(66879); i < count; i += OF.IQ(66883))
                {
                    DescriptorKey key = GrdDescriptorReader.ReadTypeKey(reader);
                    Object value = GrdDescriptorReader.ReadValue(reader);

                    try
                    {
                        // A repeated key makes Dictionary.Add throw, and that is rethrown as
                        // FileFormatException with the offset. Keys other than the three channels
                        // are stored but ignored.
                        values.Add(key, value);
                    }
                    catch (ArgumentException ex)
                    {
                        throw new FileFormatException(String.Format(MF.IQ(149937), offset), ex);
                    }
                }

                if (!values.ContainsKey(DescriptorKey.Luminance))
                {
                    throw new FileFormatException(String.Format(MF.IQ(150073), offset));
                }
                else
                {
                    if (!values.ContainsKey(DescriptorKey.A))
                    {
                        throw new FileFormatException(String.Format(MF.IQ(150205), offset));
                    }
                    else
                    {
                        if (!values.ContainsKey(DescriptorKey.B))
                        {
                            throw new FileFormatException(String.Format(MF.IQ(150332), offset));
                        }
                        else
                        {
                            // Each value is unboxed as Double, so a channel stored as another type
                            // throws InvalidCastException; an out-of-range value surfaces as the
                            // constructor's ArgumentOutOfRangeException, not as
                            // FileFormatException.
                            result = new LabColor(
                                (Double)values[DescriptorKey.Luminance],
                                (Double)values[DescriptorKey.A],
                                (Double)values[DescriptorKey.B]);
                        }
                    }
                }
            }
            else
            {
                // Any count other than the expected one is rejected before a single pair is read.
                throw new FileFormatException(String.Format(MF.IQ(149574), count, offset));
            }

            return result;
        }

        internal override ProPhotoColor IQ()
        {
            return ProPhotoHelper.FromColor(ToRgb(ToXyz(this)));
        }

        private static XyzColor ToXyz(LabColor color)
        {
            // fy depends on luminance alone; fx adds the scaled A value to it and fz subtracts the
            // scaled B value, so A and B move X and Z in opposite directions around Y.
            double fy = (color.Luminance + OF.iqe(66911)) / OF.iqe(66919);
            double fx = (color.A / OF.iqe(66927)) + fy;
            double fz = fy - (color.B / OF.iqe(66935));

            double x = 0;
            // When the power of fx does not exceed cubeThreshold, x comes from the linear formula
            // divided by linearSlope instead.
            if (Math.Pow(fx, OF.iqe(66943)) > cubeThreshold)
            {
                x = Math.Pow(fx, OF.iqe(66951));
            }
            else
            {
                x = ((OF.iqe(66959) * fx) - OF.iqe(66967)) / linearSlope;
            }

            double y = 0;
            // Y tests luminance directly against linearSlope times cubeThreshold rather than a
            // power of fy, but it chooses between the same two kinds of branch.
            if (color.Luminance > (linearSlope * cubeThreshold))
            {
                y = Math.Pow((color.Luminance + OF.iqe(66975)) / OF.iqe(66983), OF.iqe(66991));
            }
            else
            {
                y = color.Luminance / linearSlope;
            }

            double z = 0;
            if (Math.Pow(fz, OF.iqe(66999)) > cubeThreshold)
            {
                z = Math.Pow(fz, OF.iqe(67007));
            }
            else
            {
                z = ((OF.iqe(67015) * fz) - OF.iqe(67023)) / linearSlope;
            }

            return new XyzColor(x * referenceWhite.X, y * referenceWhite.Y, z * referenceWhite.Z);
        }

        private static Color ToRgb(XyzColor color)
        {
            // The XYZ value is first divided per axis; each output channel is then a weighted sum
            // of all three normalized axes.
            XyzColor normalized = new XyzColor(color.X / OF.iqe(67031), color.Y / OF.iqe(67039), color.Z / OF.iqe(67047));

            double red = (normalized.X * OF.iqe(67055)) + (normalized.Y * OF.iqe(67063)) + (normalized.Z * OF.iqe(67071));
            double green = (normalized.X * OF.iqe(67079)) + (normalized.Y * OF.iqe(67087)) + (normalized.Z * OF.iqe(67095));
            double blue = (normalized.X * OF.iqe(67103)) + (normalized.Y * OF.iqe(67111)) + (normalized.Z * OF.iqe(67119));

            // Each channel is scaled, capped with Math.Min and given a floor with Math.Max; the
            // byte cast that follows drops any fraction.
            double redValue = Math.Max(Math.Min(red * OF.iqe(67127), OF.iqe(67135)), OF.iqe(67143));
                   green = Math.Max(Math.Min(green * OF.iqe(67151), OF.iqe(67159)), OF.iqe(67167));
                   blue = Math.Max(Math.Min(blue * OF.iqe(67175), OF.iqe(67183)), OF.iqe(67191));

            return Color.FromRgb((byte)redValue, (byte)green, (byte)blue);
        }
    }
}
