/*
 * Models a gradient opacity stop with a location, a midpoint and an opacity, each checked against
 * fixed bounds when the stop is built. Read builds one from a descriptor that must hold exactly
 * the expected number of key/value pairs, including Location, Midpoint and Opacity. CompareTo
 * orders stops by location alone, so sorting a list of stops arranges them by location.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Sympholight.PropertyEditor.ValueEditors.GradientEditor.Photoshop;

namespace A
{
    internal sealed class TransparencyStop : IComparable<TransparencyStop>
    {
        /// <summary>
        /// location is readonly, while midpoint and opacity change only through private setters
        /// inside the class.
        /// </summary>
        private readonly Int32 location;
        private Int32 midpoint;
        private double opacity;

        internal TransparencyStop(Int32 location, Int32 midpoint, double opacity)
        {
            // The three checks run in the order location, midpoint, opacity; a value equal to a
            // bound is accepted.
            if (OF.IQ(67415) > location || OF.IQ(67419) < location)
            {
                throw new ArgumentOutOfRangeException(MF.IQ(144416), MF.IQ(144433));
            }
            if (OF.IQ(67423) > midpoint || OF.IQ(67427) < midpoint)
            {
                throw new ArgumentOutOfRangeException(MF.IQ(144514), MF.IQ(144531));
            }
            if (OF.iqe(67431) > opacity || OF.iqe(67439) < opacity)
            {
                throw new ArgumentOutOfRangeException(MF.IQ(152275), MF.IQ(152290));
            }

            this.location = location;
            this.Midpoint = midpoint;
            this.Opacity = opacity;
        }

        #region Public API

        public Int32 Location
        {
            get { return location; }
        }
        public Int32 Midpoint
        {
            get { return midpoint; }
            private set { midpoint = value; }
        }
        public double Opacity
        {
            get { return opacity; }
            private set { opacity = value; }
        }

        #endregion

        public int CompareTo(TransparencyStop other)
        {
            // Midpoint and opacity are ignored here, so two stops at the same location compare as
            // equal, and an unstable sort such as List.Sort leaves their relative order unfixed. A
            // null other throws NullReferenceException.
            return this.Location.CompareTo(other.Location);
        }

        internal static TransparencyStop Read(BinaryReader reader)
        {
            TransparencyStop result = null;

            int count = GrdDescriptorReader.ReadInt32(reader);
            // offset is computed before any pair is read and gives the descriptor's position in
            // every error message.
            Int64 offset = reader.BaseStream.Position - OF.IQ(67375);

            if (OF.IQ(67379) == count)
            {
                Dictionary<DescriptorKey, object> values = new Dictionary<DescriptorKey, object>();
                for (int i = OF.IQ(67383); i < count; i += OF.IQ(67387))
                {
                    DescriptorKey key = GrdDescriptorReader.ReadTypeKey(reader);
                    Object value = GrdDescriptorReader.ReadValue(reader);

                    try
                    {
                        values.Add(key, value);
                    }
                    catch (ArgumentException ex)
                    {
                        // A duplicate key is reported as a FileFormatException that wraps the
                        // original ArgumentException.
                        throw new FileFormatException(String.Format(MF.IQ(151805), offset), ex);
                    }
                }

                // The required keys are checked in the order Location, Midpoint, Opacity, and only
                // the first missing one is reported.
                if (!values.ContainsKey(DescriptorKey.Location))
                {
                    throw new FileFormatException(String.Format(MF.IQ(143893), offset));
                }
                else
                {
                    if (!values.ContainsKey(DescriptorKey.Midpoint))
                    {
                        throw new FileFormatException(String.Format(MF.IQ(144025), offset));
                    }
                    else
                    {
                        if (!values.ContainsKey(DescriptorKey.Opacity))
                        {
                            throw new FileFormatException(String.Format(MF.IQ(151957), offset));
                        }
                        else
                        {
                            // Location and Midpoint must be boxed Int32 values and Opacity a boxed
                            // Double; any other stored type throws InvalidCastException during
                            // unboxing.
                            result = new TransparencyStop(
                                (Int32)values[DescriptorKey.Location],
                                (Int32)values[DescriptorKey.Midpoint],
                                (Double)values[DescriptorKey.Opacity]);
                        }
                    }
                }
            }
            else
            {
                // A count other than the expected value is rejected before any key is read.
                throw new FileFormatException(String.Format(MF.IQ(152087), count, offset));
            }

            return result;
        }
    }
}
