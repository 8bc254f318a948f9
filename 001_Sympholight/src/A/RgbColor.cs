/*
 * Reads an RGB color descriptor from a binary stream, checks each channel against fixed bounds and
 * converts it to a ProPhotoColor. Read gathers key/value pairs, requires the Red, Green and Blue
 * keys and passes their values to the range-checked constructor. IQ casts the stored doubles
 * straight to bytes.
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
    internal sealed class RgbColor : DescriptorColor
    {
        private readonly double red;
        private readonly double green;
        private readonly double blue;

        /// <summary>
        /// The channels are checked in the order red, green, blue; the first value outside its
        /// bounds throws before any field is assigned, and a value equal to a bound passes.
        /// </summary>
        internal RgbColor(double red, double green, double blue)
        {
            if (OF.iqe(67327) > red || OF.iqe(67335) < red)
            {
                throw new ArgumentOutOfRangeException(MF.IQ(151689), MF.IQ(151696));
            }
            if (OF.iqe(67343) > green || OF.iqe(67351) < green)
            {
                throw new ArgumentOutOfRangeException(MF.IQ(151785), MF.IQ(151696));
            }
            if (OF.iqe(67359) > blue || OF.iqe(67367) < blue)
            {
                throw new ArgumentOutOfRangeException(MF.IQ(151796), MF.IQ(151696));
            }

            this.red = red;
            this.green = green;
            this.blue = blue;
        }

        public double Red
        {
            get { return red; }
        }
        public double Green
        {
            get { return green; }
        }
        public double Blue
        {
            get { return blue; }
        }

        public override string ToString()
        {
            return String.Format(MF.IQ(150910), Red, Green, Blue);
        }

        internal static RgbColor Read(BinaryReader reader)
        {
            RgbColor result = null;

            int count = GrdDescriptorReader.ReadInt32(reader);
            // offset is taken by stepping back from the current stream position and is included in
            // every error message below.
            Int64 offset = reader.BaseStream.Position - OF.IQ(67287);

            if (OF.IQ(67291) == count)
            {
                Dictionary<DescriptorKey, object> values = new Dictionary<DescriptorKey, object>();
                // Each pass reads one key and then its value, and the loop runs while i stays
                // below count.
                for (int i = OF.IQ(67295); i < count; i += OF.IQ(67299))
                {
                    DescriptorKey key = GrdDescriptorReader.ReadTypeKey(reader);
                    Object value = GrdDescriptorReader.ReadValue(reader);

                    try
                    {
                        // A repeated key makes Dictionary.Add throw ArgumentException, which is
                        // rethrown as FileFormatException carrying the offset.
                        values.Add(key, value);
                    }
                    catch (ArgumentException ex)
                    {
                        throw new FileFormatException(String.Format(MF.IQ(150967), offset), ex);
                    }
                }

                // Missing channels are reported one at a time, red first, so a descriptor lacking
                // all three reports only red. Extra keys are ignored.
                if (!values.ContainsKey(DescriptorKey.Red))
                {
                    throw new FileFormatException(String.Format(MF.IQ(151103), offset));
                }
                else
                {
                    if (!values.ContainsKey(DescriptorKey.Green))
                    {
                        throw new FileFormatException(String.Format(MF.IQ(151239), offset));
                    }
                    else
                    {
                        if (!values.ContainsKey(DescriptorKey.Blue))
                        {
                            throw new FileFormatException(String.Format(MF.IQ(151379), offset));
                        }
                        else
                        {
                            // Unboxing to Double throws InvalidCastException for a value stored as
                            // another type. An out-of-range channel throws the constructor's
                            // ArgumentOutOfRangeException rather than FileFormatException.
                            result = new RgbColor(
                                (Double)values[DescriptorKey.Red],
                                (Double)values[DescriptorKey.Green],
                                (Double)values[DescriptorKey.Blue]);
                        }
                    }
                }
            }
            else
            {
                throw new FileFormatException(String.Format(MF.IQ(151517), count, offset));
            }

            return result;
        }

        internal override Torverex.Scripting.Compatibility.ProPhotoColor IQ()
        {
            // Each channel is cast to byte with no scaling, so any fraction is dropped; for
            // example, 127.9 becomes 127.
            return ProPhotoHelper.FromColor(Color.FromRgb((byte)Red, (byte)Green, (byte)Blue));
        }
    }
}
