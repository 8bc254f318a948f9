/*
 * Reads a Photoshop .grd gradients file into a list of gradient objects. Open checks the header,
 * then ReadPhotoshopDescriptor parses the top descriptor. ReadValue, ReadPhotoshopList and
 * ReadPhotoshopDescriptor call one another, so nested lists and descriptors are read depth-first
 * from one BinaryReader that only moves forward. Counts, lengths, integers and doubles are read
 * big-endian by reversing their bytes. Four-character class, value-type and unit codes are read
 * with BinaryReader.ReadInt32 and compared raw with enum members. Each class key goes to that
 * type's own reader, which calls back into these helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using IO = System.IO;
using A;

namespace Sympholight.PropertyEditor.ValueEditors.GradientEditor.Photoshop
{
    /// <summary>
    /// Represents an Adobe Photoshop gradients file (*.grd).
    /// </summary>
    /// <seealso cref="http://www.adobe.com/devnet-apps/photoshop/fileformatashtml/GradientsFFormat.html"/>
    /// <remarks>Created based on technology reference of Photoshop 7.0</remarks>
    internal sealed class GrdFile
    {
        #region Private readonly Fields

        // "8BGR" read as little endian
        private const Int32 Signature = 0x52474238;

        // version 5 read as little endian
        private const Int16 Version = 0x0500;

        // descriptor version 16 read as little endian
        private const Int32 DescriptorVersion = 0x10000000;

        /// <summary>
        /// Big-endian UTF-16 without a byte-order-mark preamble, shared by every ReadUnicode call.
        /// </summary>
        private static readonly UnicodeEncoding _unicodeEncoding =
         new UnicodeEncoding(true, false);

        #endregion

        #region Private Fields

        private String _path;
        private IList<AGradient> _gradients;

        #endregion

        #region C-tor

        /// <summary>
        /// Instances come only from Open. The list is wrapped read-only, so callers cannot add or
        /// remove gradients through Gradients.
        /// </summary>
        private GrdFile(String path, List<AGradient> gradients)
        {
            Path = path;
            Gradients = gradients.AsReadOnly();
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the full pathname of this GRD file.
        /// </summary>
        public String Path
        {
            get { return _path; }
            private set { _path = value; }
        }

        /// <summary>
        /// Gets the all gradients in this GRD file.
        /// </summary>
        public IList<AGradient> Gradients
        {
            get { return _gradients; }
            private set { _gradients = value; }
        }

        #endregion

        #region Internal Static Methods

        /// <summary>
        /// Opens a GRD file.
        /// </summary>
        /// <param name="path">The full pathname of the GRD file to open.</param>
        /// <returns>A <see cref="GrdFile"/> that represents the GRD file.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="path"/> is null.
        /// </exception>
        /// <exception cref="IOException">
        /// The file path does not exist, or an I/O error occurred while opening the file.
        /// </exception>
        /// <exception cref="FileFormatException">Invalid or unsupported file format.</exception>
        /// <exception cref="NotImplementedException">Unexpected (internal) error.</exception>
        internal static GrdFile Open(String path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            GrdFile grd = null;
            // The using blocks close the reader and the file whether parsing finishes or throws.
            // grd is assigned only after the whole descriptor tree has been read.
            using (FileStream fs = File.OpenRead(path))
            {
                using (BinaryReader reader = new BinaryReader(fs))
                {
                    // signature check
                    if (Signature != reader.ReadInt32())
                    {
                        throw new FileFormatException("Signature mismatch.");
                    }

                    // version check
                    if (Version != reader.ReadInt16())
                    {
                        throw new FileFormatException("Unsupported version.");
                    }
                    if (DescriptorVersion != reader.ReadInt32())
                    {
                        throw new FileFormatException("Required key (customes) is missing.");
                    }

                    // The top descriptor's class key must be Null, because only that branch
                    // returns a List<AGradient>. Any other class yields an object that fails this
                    // cast with InvalidCastException.
                    List<AGradient> gradients = (List<AGradient>)ReadPhotoshopDescriptor(reader);
                    grd = new GrdFile(path, gradients);
                }
            }
            return grd;
        }

        #endregion

        #region Internal Binary Reader Methods

        /// <summary>
        /// Reads the binary content of a Photoshop Descriptor
        /// at the current position in the file.
        /// </summary>
        /// <param name="reader">
        /// The binary reader used to read the file.
        /// </param>
        /// <returns>
        /// The content of the Photoshop Descriptor read from the file.
        /// </returns>
        /// <exception cref="IOException">
        /// An I/O error occurred while opening the file.
        /// </exception>
        /// <exception cref="FileFormatException">Invalid or unsupported file format.</exception>
        /// <exception cref="NotImplementedException">Unexpected (internal) error.</exception>
        internal static Object ReadPhotoshopDescriptor(BinaryReader reader)
        {
            Object value = null;

            // discard class name
            ReadUnicode(reader);

            // The class key is either a predefined four-byte code or a length-prefixed name; see
            // ReadTypeKey. For Gradient, Grayscale and HsbColor, the chosen reader then starts at
            // the descriptor's item count.
            DescriptorKey classKey = ReadTypeKey(reader);
            switch (classKey)
            {
                // Null is the class Open needs at the top level, since this branch yields the
                // gradient list.
                case DescriptorKey.Null:
                    value = ReadPhotoshopDescriptorAsGradients(reader);
                    break;

                case DescriptorKey.Gradient:
                    value = AGradient.Open(reader);
                    break;

                case DescriptorKey.ColorStop:
                    value = ColorStop.ReadFromStream(reader);
                    break;

                case DescriptorKey.RgbColor:
                    value = RgbColor.Read(reader);
                    break;

                case DescriptorKey.TransparencyStop:
                    value = TransparencyStop.Read(reader);
                    break;

                case DescriptorKey.CmykColor:
                    value = CMYKNamedColor.ReadFromStream(reader);
                    break;

                case DescriptorKey.HsbColor:
                    value = HsbColor.Open(reader);
                    break;

                case DescriptorKey.Grayscale:
                    value = GrayColor.Open(reader);
                    break;

                case DescriptorKey.LabColor:
                    value = LabColor.Read(reader);
                    break;

                case DescriptorKey.BookColor:
                    value = KnownNamedColor.ReadFromStream(reader);
                    break;

                default:
                    throw new NotImplementedException(
                        string.Format("Unexpected descriptor class {0}", classKey));
            }

            return value;
        }

        /// <summary>
        /// Reads a big-endian character count, then that many UTF-16BE code units. The count
        /// includes a final terminator that is not decoded: a count of 3 reads six bytes and
        /// decodes the first four as two characters. A count below 1 is rejected.
        /// </summary>
        internal static String ReadUnicode(BinaryReader reader)
        {
            Int32 length = ReadInt32(reader);
            var byteLength = length * 2;


            if (1 > length)
            {
                throw new FileFormatException(
                    string.Format("Unexpected string length at {0}",
                    reader.BaseStream.Position - 4));
            }

            // The byte count is computed as Int64, so ReadCountedBytes rejects counts above
            // Int32.MaxValue, or beyond the bytes left in a seekable stream, before the Int32
            // byteLength is used.
            Byte[] bytes = ReadCountedBytes(reader, (Int64)length * 2);

            return _unicodeEncoding.GetString(bytes, 0, byteLength - 2);
        }

        /// <summary>
        /// Reads a 4-byte integer from the current stream and advances the current position of the stream by four bytes.
        /// </summary>
        /// <param name="reader">The binary reader.</param>
        /// <returns>A 4-byte signed integer read from the current stream.</returns>
        internal static Int32 ReadInt32(BinaryReader reader)
        {
            // Reversing the bytes before BitConverter makes this a big-endian read on a
            // little-endian host. If fewer than four bytes remain, ReadBytes returns a short array
            // and BitConverter throws an ArgumentException.
            Byte[] bytes = reader.ReadBytes(4);
            Array.Reverse(bytes);
            return BitConverter.ToInt32(bytes, 0);
        }

        internal static Boolean ReadBoolean(BinaryReader reader)
        {
            // One byte; any nonzero value is true.
            return reader.ReadByte() > 0;
        }

        internal static Double ReadDouble(BinaryReader reader)
        {
            // Same byte reversal as ReadInt32, giving a big-endian IEEE 754 double.
            Byte[] bytes = reader.ReadBytes(8);
            Array.Reverse(bytes);
            return BitConverter.ToDouble(bytes, 0);
        }

        /// <summary>
        /// Reads Photoshop dynamic runtime-type.
        /// </summary>
        /// <param name="reader">The binary reader.</param>
        /// <returns>Type key readed.</returns>
        internal static DescriptorKey ReadTypeKey(BinaryReader reader)
        {
            // A zero length means a four-byte predefined code follows. Any other length is the
            // byte count of an ASCII key name; for example, 4 followed by "obj " yields Object. A
            // negative length fails in ReadCountedBytes.
            Int32 itemKeyLength = ReadInt32(reader);
            if (itemKeyLength == 0)
            {
                return ReadPredefinedTypeKey(reader);
            }

            return ReadDynamicTypeKey(reader, itemKeyLength);
        }

        /// <summary>
        /// Reads the type of the value that follows in the descriptor.
        /// </summary>
        /// <param name="reader">The binary reader.</param>
        /// <returns>The value type read.</returns>
        /// <exception cref="FileFormatException">Unsupported value type.</exception>
        internal static DescriptorValueType ReadValueType(BinaryReader reader)
        {
            // This uses BinaryReader.ReadInt32, not the byte-reversing helper, so the enum members
            // are compared with the raw little-endian reading of the four code bytes.
            var valueType = (DescriptorValueType)reader.ReadInt32();

            switch (valueType)
            {
                case DescriptorValueType.Descriptor:
                case DescriptorValueType.List:
                case DescriptorValueType.UnicodeString:
                case DescriptorValueType.Enumerated:
                case DescriptorValueType.Double:
                case DescriptorValueType.Long:
                case DescriptorValueType.UnitFloat:
                case DescriptorValueType.Boolean:
                case DescriptorValueType.RawData:
                    break;
                default:
                    {
                        // The code is reversed only for the message, so the number reported is the
                        // code read in big-endian order.
                        Byte[] bytes = BitConverter.GetBytes((Int32)valueType);
                        Array.Reverse(bytes);
                        Int32 typeKey = BitConverter.ToInt32(bytes, 0);

                        throw new FileFormatException(string.Format(
                            "Unexpected type key {0} at {1}",
                            typeKey,
                            reader.BaseStream.Position - 4));
                    }
            }

            return valueType;
        }

        /// <summary>
        /// Reads value of Photoshop dynamic runtime-type of descriptor.
        /// </summary>
        /// <param name="reader">The binary reader.</param>
        /// <returns>Photoshop dynamic runtime-type value.</returns>
        internal static Object ReadValue(BinaryReader reader)
        {
            Object value = null;

            DescriptorValueType keyType = ReadValueType(reader);
            // Offset of the value-type code just read, used only in the default branch's message.
            Int64 entryAt = reader.BaseStream.Position - 4;
            switch (keyType)
            {
                // Descriptor and List recurse through ReadPhotoshopDescriptor and
                // ReadPhotoshopList, which call back into ReadValue.
                case DescriptorValueType.Descriptor:
                    value = ReadPhotoshopDescriptor(reader);
                    break;

                case DescriptorValueType.List:
                    value = ReadPhotoshopList(reader);
                    break;

                case DescriptorValueType.UnicodeString:
                    value = ReadUnicode(reader);
                    break;

                case DescriptorValueType.Enumerated:
                    value = ReadEnumerated(reader);
                    break;

                case DescriptorValueType.Double:
                    value = ReadDouble(reader);
                    break;

                case DescriptorValueType.Long:
                    value = ReadInt32(reader);
                    break;

                case DescriptorValueType.UnitFloat:
                    // Unit floats are returned as plain doubles; the unit code is checked but not
                    // kept.
                    value = ReadFraction(reader);
                    break;

                case DescriptorValueType.Boolean:
                    value = ReadBoolean(reader);
                    break;

                case DescriptorValueType.RawData:
                    // RawData is read as a length-prefixed ASCII string.
                    value = ReadString(reader);
                    break;

                default:
                    Byte[] bytes1 = BitConverter.GetBytes((Int32)keyType);
                    Array.Reverse(bytes1);
                    Int32 keyTypeValue = BitConverter.ToInt32(bytes1, 0);
                    throw new NotImplementedException(
                            string.Format(
                            "Unexpected type key {0} at {1}",
                            keyTypeValue,
                            entryAt));
            }

            return value;
        }

        /// <summary>
        /// Reads a floating point value with units.
        /// </summary>
        /// <param name="reader">The binary reader.</param>
        /// <returns>The value read.</returns>
        /// <exception cref="FeatureNotSupportedException">Unsupported units type.</exception>
        internal static Double ReadFraction(BinaryReader reader)
        {
            // Only Percent and Angle units are accepted. Any other unit throws
            // FeatureNotSupportedException, which is not a FileFormatException. The unit code is
            // read raw, and the double after it is read big-endian.
            var unitsType = (UnitsType)reader.ReadInt32();
            Int64 entryAt = reader.BaseStream.Position - 4;
            switch (unitsType)
            {
                case UnitsType.Percent:
                case UnitsType.Angle:
                    break;

                default:
                    {
                        Byte[] bytes = BitConverter.GetBytes((Int32)unitsType);
                        Array.Reverse(bytes);
                        Int32 type = BitConverter.ToInt32(bytes, 0);

                        throw new FeatureNotSupportedException(
                            string.Format(
                            "Unexpected units type {0} at {1}",
                            type,
                            entryAt));
                    }
            }
            return ReadDouble(reader);
        }

        internal static KeyPair ReadEnumerated(BinaryReader reader)
        {
            // An enumerated value is two type keys in a row: the enumeration type, then the chosen
            // value. AGradient tests GradientForm this way.
            DescriptorKey typeKey = ReadTypeKey(reader);
            DescriptorKey valueKey = ReadTypeKey(reader);

            return new KeyPair(typeKey, valueKey);
        }

        #endregion
        /// <summary>
        /// A big-endian item count, followed by that many values that each carry their own value
        /// type, so a list can mix types. Zero gives an empty list, and a negative count is
        /// rejected.
        /// </summary>
        internal static List<Object> ReadPhotoshopList(BinaryReader reader)
        {
            Int32 itemCount = ReadInt32(reader);
            if (itemCount < 0)
            {
                throw new FileFormatException(
                    string.Format("Unexpected item count at {0}", reader.BaseStream.Position - 4));
            }
            List<Object> result = new List<Object>();

            for (Int32 itemIndex = 0; itemIndex < itemCount; itemIndex++)
            {
                result.Add(ReadValue(reader));
            }
            return result;
        }

        /// <summary>
        /// Body of the Null-class top descriptor: exactly one item, keyed GradientList. Every
        /// element of its list must already have been built into an AGradient by the Gradient
        /// branch of ReadPhotoshopDescriptor, and file order is kept.
        /// </summary>
        private static List<AGradient> ReadPhotoshopDescriptorAsGradients(BinaryReader reader)
        {
            var sum = ReadInt32(reader);
            if (sum != 1)
            {
                throw new FileFormatException(string.Format("Unexpected zero length at {0}", reader.BaseStream.Position - 4));
            }

            var typeKey = ReadTypeKey(reader);
            if (DescriptorKey.GradientList != typeKey)
            {
                throw new FileFormatException(string.Format("Required key (customes) with type {0}The required key is missing at {1}", typeKey, reader.BaseStream.Position - 4));
            }

            // The GradientList value must have the List value type, or this cast throws
            // InvalidCastException.
            var list = (List<Object>)ReadValue(reader);

            var gradients = new List<AGradient>();
            for (var itemIndex = 0; itemIndex < list.Count; itemIndex++)
            {
                var gradient = list[itemIndex] as AGradient;
                if (gradient != null)
                {
                    gradients.Add(gradient);
                }
                else
                {
                    // Any other element aborts the whole file, including a color, or a null
                    // returned by AGradient.Open's wrapped branch.
                    throw new FileFormatException("Expected an AGradient object.");
                }
            }
            return gradients;
        }

        /// <summary>
        /// A big-endian byte count, then that many bytes decoded as ASCII.
        /// </summary>
        private static String ReadString(BinaryReader reader)
        {
            var length = ReadInt32(reader);
            var bytes = ReadCountedBytes(reader, length);
            return Encoding.ASCII.GetString(bytes);
        }

        /// <summary>
        /// Guards every length-prefixed read. A negative count, a count above Int32.MaxValue or, on
        /// a seekable stream, a count beyond the remaining bytes throws before any allocation. On a
        /// non-seekable stream, ReadBytes may return fewer bytes than asked. The offset reported
        /// assumes the count field was the four bytes just read.
        /// </summary>
        private static Byte[] ReadCountedBytes(BinaryReader reader, Int64 count)
        {
            Stream stream = reader.BaseStream;
            if (count < 0 || count > Int32.MaxValue || (stream.CanSeek && count > stream.Length - stream.Position))
            {
                throw new FileFormatException(
                    string.Format("Unexpected data length at {0}", stream.Position - 4));
            }
            return reader.ReadBytes((Int32)count);
        }

        private static DescriptorKey ReadPredefinedTypeKey(BinaryReader reader)
        {
            var keyValue = (DescriptorKey)reader.ReadInt32();
            // Only keys listed in DescriptorKey are accepted, so an unknown key fails here instead of passing
            // on as a raw number.
            if (!Enum.IsDefined(typeof(DescriptorKey), keyValue))
            {
                Byte[] bytes = BitConverter.GetBytes((Int64)keyValue);
                Array.Reverse(bytes);
                Int64 typeKey = BitConverter.ToInt32(bytes, 0);

                throw new FileFormatException(
                    string.Format("Unexpected type key {0} at {1}", typeKey, reader.BaseStream.Position - 4));
            }

            return keyValue;
        }

        /// <summary>
        /// Only two names are recognised, both compared ordinally: the one-byte "C" maps to Class
        /// and the four-byte "obj " to Object. Any other name or length throws FileFormatException.
        /// </summary>
        private static DescriptorKey ReadDynamicTypeKey(BinaryReader reader, Int32 itemKeyLength)
        {
            var bytes = ReadCountedBytes(reader, itemKeyLength);
            var keyString = Encoding.ASCII.GetString(bytes);

            var typeKey = default(DescriptorKey?);
            switch (itemKeyLength)
            {
                case 1:
                    if (String.Compare(keyString, "C", StringComparison.Ordinal) == 0)
                    {
                        typeKey = DescriptorKey.Class;
                    }
                    break;

                case 4:
                    if (String.Compare(keyString, "obj ", StringComparison.Ordinal) == 0)
                    {
                        typeKey = DescriptorKey.Object;
                    }
                    break;
            }

            if (!typeKey.HasValue)
            {
                var str = new StringBuilder();
                for (var i = 0; i < bytes.Length; i += 2)
                {
                    str.AppendFormat("U+{0} ", bytes[i]);
                }
                throw new FileFormatException(
                    string.Format("Invalid values for dynamic type key {0} ending at {1}", str, reader.BaseStream.Position - itemKeyLength));
            }

            return typeKey.Value;
        }
    }
}
