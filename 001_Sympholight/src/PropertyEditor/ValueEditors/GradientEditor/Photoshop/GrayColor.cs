/*
 * Holds one grey level, in percent, read from a .grd descriptor, and converts it to a
 * ProPhotoColor through an RGB color with three equal channels.
 */
using System;
using System.IO;

namespace Sympholight.PropertyEditor.ValueEditors.GradientEditor.Photoshop
{
    internal sealed class GrayColor : DescriptorColor
    {
        private readonly Double _gray;
        internal GrayColor(Double gray)
        {
            // Both 0 and 100 are allowed. Out-of-range file values come out of Open as
            // ArgumentOutOfRangeException, not as FileFormatException.
            if (0.0 > gray || 100.0 < gray)
            {
                throw new ArgumentOutOfRangeException("gray", "Valid range 0..100%");
            }
            _gray = gray;
        }

        internal Double Gray
        {
            get { return _gray; }
        }
        internal static GrayColor Open(BinaryReader reader)
        {
            GrayColor gray;
            
            var item = GrdFile.ReadInt32(reader);
            
            var entryAt = reader.BaseStream.Position - 4;

            // The descriptor must hold exactly one item, keyed Gray. The key and its value are
            // both read before the key is checked.
            if (1 == item)
            {
                var key = GrdFile.ReadTypeKey(reader);
                var obj = GrdFile.ReadValue(reader);

                if (DescriptorKey.Gray != key)
                {
                    throw new FileFormatException(String.Format("No gray descriptor found at {0}", entryAt));
                }

                gray = new GrayColor((Double)obj);
            }
            else
            {
                throw new FileFormatException(
                String.Format("Unexpected item count in gray descriptor {0} at {1}", item, entryAt));
            }

            return gray;
        }


        internal override Torverex.Scripting.Compatibility.ProPhotoColor ToColor()
        {
            // The level is inverted and scaled to a byte: Gray 0 gives 255, Gray 100 gives 0, and
            // Gray 25 gives 191 after 191.25 is truncated.
            var tmpByte = (Byte)((100.0 - Gray) / 100.0 * 255);
            return Sympholight.Common.Utils.ProPhotoHelper.FromColor(System.Windows.Media.Color.FromRgb(tmpByte, tmpByte, tmpByte));
        }
    }
}
