using System;
using System.Collections.Generic;
using System.IO;

namespace Sympholight.PropertyEditor.ValueEditors.GradientEditor.Photoshop
{
    /// <summary>
    /// A CMYK colour of a descriptor, each channel in percent.
    /// </summary>
    internal sealed class CM : BM
    {
        internal CM(Double cyan, Double magenta, Double yellow, Double black)
        {
            if (0.0 > cyan || 100.0 < cyan)
            {
                throw new ArgumentOutOfRangeException("cyan", "Valid range 0..100%");
            }
            if (0.0 > magenta || 100.0 < magenta)
            {
                throw new ArgumentOutOfRangeException("magenta", "Valid range 0..100%");
            }
            if (0.0 > yellow || 100.0 < yellow)
            {
                throw new ArgumentOutOfRangeException("yellow", "Valid range 0..100%");
            }
            if (0.0 > black || 100.0 < black)
            {
                throw new ArgumentOutOfRangeException("black", "Valid range 0..100%");
            }

            Cyan = cyan;
            Magenta = magenta;
            Yellow = yellow;
            Black = black;
        }

        public Double Cyan { get; }

        public Double Magenta { get; }

        public Double Yellow { get; }

        public Double Black { get; }

        internal static CM Open(BinaryReader reader)
        {
            var item = GrdFile.ReadInt32(reader);
            var entryAt = reader.BaseStream.Position - 4;

            if (item != 4)
            {
                throw new FileFormatException(string.Format("Unexpected item count in CMYK descriptor {0} at {1}", item, entryAt));
            }

            var attributes = new Dictionary<SM, Object>();
            for (var i = 0; i < item; i++)
            {
                var key = GrdFile.ReadTypeKey(reader);
                var obj = GrdFile.ReadValue(reader);
                try
                {
                    attributes.Add(key, obj);
                }
                catch (ArgumentException error)
                {
                    throw new FileFormatException(string.Format("Attribute already found in CMYK descriptor at {0}", entryAt), error);
                }
            }

            if (!attributes.ContainsKey(SM.Cyan) || !attributes.ContainsKey(SM.Magenta) || !attributes.ContainsKey(SM.Yellow) || !attributes.ContainsKey(SM.Black))
            {
                throw new FileFormatException(string.Format("Missing channel in CMYK descriptor at {0}", entryAt));
            }

            return new CM((Double)attributes[SM.Cyan], (Double)attributes[SM.Magenta], (Double)attributes[SM.Yellow], (Double)attributes[SM.Black]);
        }

        /// <summary>
        /// Plain conversion without a colour profile: each channel is (1 - ink) * (1 - black).
        /// </summary>
        internal override Torverex.Scripting.Compatibility.ProPhotoColor ToColor()
        {
            var k = 1.0 - Black / 100.0;
            var r = (1.0 - Cyan / 100.0) * k;
            var g = (1.0 - Magenta / 100.0) * k;
            var b = (1.0 - Yellow / 100.0) * k;
            return new Torverex.Scripting.Compatibility.ProPhotoColor((float)r, (float)g, (float)b);
        }
    }
}
