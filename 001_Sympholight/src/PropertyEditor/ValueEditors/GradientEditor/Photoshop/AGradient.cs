/*
 * Builds a gradient object from one gradient descriptor in a Photoshop gradients stream. Open
 * reads the descriptor's item count and then its key/value pairs, using GrdFile's readers, into a
 * dictionary. A Grad key means the real gradient sits in a nested descriptor; reading that through
 * GrdFile.ReadValue reaches Open again for a Gradient-class descriptor. Otherwise the enumerated
 * GradientForm value picks one of two builders. Each builder checks for its required keys, casts
 * the stored values and constructs a PhotoshopGradient or a NoiseGradient. The FileFormatException
 * messages built here carry the stream offset of the descriptor's item count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using A;

namespace Sympholight.PropertyEditor.ValueEditors.GradientEditor.Photoshop
{
    internal abstract class AGradient
    {
        protected AGradient()
        {
        }

        internal abstract Torverex.Scripting.Compatibility.ProPhotoGradient ToGradient();

        /// <summary>
        /// Called from GrdFile.ReadPhotoshopDescriptor after it has read the class name and the
        /// Gradient class key, so the reader sits on this descriptor's item count.
        /// </summary>
        internal static AGradient Open(BinaryReader reader)
        {
            AGradient gradient;
            var isWrapped = false;

            // The item count is read big-endian. A count of zero or less skips the loop, and the
            // missing GradientForm then ends in the FileFormatException below.
            var item = GrdFile.ReadInt32(reader);
            // Offset where the count starts, because ReadInt32 has just moved forward four bytes.
            var entryAt = reader.BaseStream.Position - 4;

            var attributes = new Dictionary<DescriptorKey, Object>();
            for (var i = 0; i < item; i++)
            {
                var key = GrdFile.ReadTypeKey(reader);
                // Grad marks a wrapped gradient whose value is a nested descriptor. Reading stops
                // here, and any attributes already collected are dropped.
                if (DescriptorKey.Grad == key)
                {
                    isWrapped = true;
                    break;
                }

                var obj = GrdFile.ReadValue(reader);
                try
                {
                    // Dictionary.Add throws ArgumentException on a repeated key. It is rethrown as
                    // a FileFormatException with the offset, and the original is kept as the inner
                    // exception.
                    attributes.Add(key, obj);
                }
                catch (ArgumentException error)
                {
                    throw new FileFormatException(string.Format("Attribute already found in gradient descriptor at {0}", entryAt), error);
                }
            }

            if (isWrapped)
            {
                // If the nested value is not an AGradient, the as-cast gives null, and null is
                // returned.
                gradient = GrdFile.ReadValue(reader) as AGradient;
            }
            else if (attributes.ContainsKey(DescriptorKey.GradientForm) && attributes[DescriptorKey.GradientForm] is KeyPair)
            {
                // ReadEnumerated stores an enumerated value as a (type key, value key) pair, and
                // both keys must match for a form to be accepted.
                var form = (KeyPair)attributes[DescriptorKey.GradientForm];
                if (DescriptorKey.GradientForm == form.First && DescriptorKey.CustomStops == form.Second)
                {
                    gradient = CreateCustomStopsGradient(attributes, entryAt);
                }
                else if (DescriptorKey.GradientForm == form.First && DescriptorKey.ColorNoise == form.Second)
                {
                    gradient = CreateNoiseGradient(attributes, entryAt);
                }
                else
                {
                    // This throws NotImplementedException rather than FileFormatException.
                    throw new NotImplementedException("Unsupported gradient form.");
                }
            }
            else
            {
                throw new FileFormatException(string.Format("No gradient form descriptor found at {0}", entryAt));
            }

            return gradient;
        }

        /// <summary>
        /// A missing key gives a FileFormatException naming that key. A key whose value has the
        /// wrong type throws InvalidCastException at the casts below.
        /// </summary>
        private static PhotoshopGradient CreateCustomStopsGradient(Dictionary<DescriptorKey, Object> attributes, Int64 entryAt)
        {
            if (!attributes.ContainsKey(DescriptorKey.Name))
            {
                throw new FileFormatException(string.Format("No name descriptor found at {0}", entryAt));
            }

            if (!attributes.ContainsKey(DescriptorKey.Interpolation))
            {
                throw new FileFormatException(string.Format("No interpolation descriptor found at {0}", entryAt));
            }

            if (!attributes.ContainsKey(DescriptorKey.Colors))
            {
                throw new FileFormatException(string.Format("No colors descriptor found at {0}", entryAt));
            }

            if (!attributes.ContainsKey(DescriptorKey.Transparency))
            {
                throw new FileFormatException(string.Format("No transparency descriptor found at {0}", entryAt));
            }

            // Colors and Transparency must be list values. Each item is converted with as, so an
            // item of another kind is stored as a null entry; count and order follow the file.
            var colorList = (List<Object>)attributes[DescriptorKey.Colors];
            var colorStops = new List<ColorStop>(colorList.Count);
            for (var i = 0; i < colorList.Count; i++)
            {
                colorStops.Add(colorList[i] as ColorStop);
            }

            var transparencyList = (List<Object>)attributes[DescriptorKey.Transparency];
            var transparencyStops = new List<TransparencyStop>(transparencyList.Count);
            for (var i = 0; i < transparencyList.Count; i++)
            {
                transparencyStops.Add(transparencyList[i] as TransparencyStop);
            }

            // The value is rescaled so that 4096 maps to 100: 4096 gives 100.0 and 2048 gives
            // 50.0. The unboxing needs a Double, which ReadValue returns for plain doubles and
            // unit floats.
            var interpolation = (Double)attributes[DescriptorKey.Interpolation] / 4096.0 * 100.0;

            return new PhotoshopGradient((String)attributes[DescriptorKey.Name], interpolation, colorStops, transparencyStops);
        }

        /// <summary>
        /// All eight keys are checked before any value is cast.
        /// </summary>
        private static NoiseGradient CreateNoiseGradient(Dictionary<DescriptorKey, Object> attributes, Int64 entryAt)
        {
            if (!attributes.ContainsKey(DescriptorKey.Name))
            {
                throw new FileFormatException(string.Format("No name descriptor found at {0}", entryAt));
            }

            if (!attributes.ContainsKey(DescriptorKey.RandomSeed))
            {
                throw new FileFormatException(string.Format("No random seed descriptor found at {0}", entryAt));
            }

            if (!attributes.ContainsKey(DescriptorKey.ShowTransparency))
            {
                throw new FileFormatException(string.Format("No show transparency descriptor found at {0}", entryAt));
            }

            if (!attributes.ContainsKey(DescriptorKey.VectorColor))
            {
                throw new FileFormatException(string.Format("No vector color descriptor found at {0}", entryAt));
            }

            if (!attributes.ContainsKey(DescriptorKey.Smoothness))
            {
                throw new FileFormatException(string.Format("No smoothness descriptor found at {0}", entryAt));
            }

            if (!attributes.ContainsKey(DescriptorKey.ColorModel))
            {
                throw new FileFormatException(string.Format("No color model descriptor found at {0}", entryAt));
            }

            if (!attributes.ContainsKey(DescriptorKey.Minimum))
            {
                throw new FileFormatException(string.Format("No minimum descriptor found at {0}", entryAt));
            }

            if (!attributes.ContainsKey(DescriptorKey.Maximum))
            {
                throw new FileFormatException(string.Format("No maximum descriptor found at {0}", entryAt));
            }

            var minimumList = (List<Object>)attributes[DescriptorKey.Minimum];
            // Each of Minimum and Maximum must have exactly four items. The items must be Long
            // (Int32) values for the unboxing casts below, and they are copied in file order.
            if (4 != minimumList.Count)
            {
                throw new FileFormatException(string.Format("Unexpected item count in minimum descriptor at {0}", entryAt));
            }

            var maximumList = (List<Object>)attributes[DescriptorKey.Maximum];
            if (4 != maximumList.Count)
            {
                throw new FileFormatException(string.Format("Unexpected item count in maximum descriptor at {0}", entryAt));
            }

            var name = (String)attributes[DescriptorKey.Name];
            var randomSeed = (Int32)attributes[DescriptorKey.RandomSeed];
            var showTransparency = (Boolean)attributes[DescriptorKey.ShowTransparency];
            var vectorColor = (Boolean)attributes[DescriptorKey.VectorColor];
            var smoothness = (Int32)attributes[DescriptorKey.Smoothness];
            // Only the value key of the enumerated ColorModel is kept.
            var colorModel = ((KeyPair)attributes[DescriptorKey.ColorModel]).Second;

            var minimum = new Int32[4];
            minimum[0] = (Int32)minimumList[0];
            minimum[1] = (Int32)minimumList[1];
            minimum[2] = (Int32)minimumList[2];
            minimum[3] = (Int32)minimumList[3];

            var maximum = new Int32[4];
            maximum[0] = (Int32)maximumList[0];
            maximum[1] = (Int32)maximumList[1];
            maximum[2] = (Int32)maximumList[2];
            maximum[3] = (Int32)maximumList[3];

            return new NoiseGradient(name, randomSeed, showTransparency, vectorColor, smoothness, colorModel, minimum, maximum);
        }
    }
}
