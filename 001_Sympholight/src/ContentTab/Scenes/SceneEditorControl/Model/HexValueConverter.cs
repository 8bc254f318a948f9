/*
 * Turns a byte channel value into display text and turns typed text back into a value, either as a
 * raw number or as a percentage of a fixed maximum. Convert and ConvertBack apply the same scaling
 * in opposite directions, and ConvertBack clamps its result to the range 0 to the maximum.
 */
using System;
using System.Globalization;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl.Model
{
    internal sealed class HexValueConverter : ChannelValueConverter
    {
        private readonly byte _maximum;

        private readonly string _percentageString;

        public HexValueConverter(byte maximum)
        {
            _maximum = maximum;

            _percentageString = "%";
        }

        public byte Maximum => _maximum;

        public string Convert(object value, bool usePercentage)
        {
            int local;

            if (value is byte bn)
            {
                local = bn;
            }
            else
            {
                return _percentageString;
            }

            if (usePercentage)
            {
                // Scales to 0–100 of the maximum and rounds; e.g. 128 with a maximum of 255 gives
                // 12800 / 255 ≈ 50.2, shown as 50.
                local = (int)Math.Round((double)(local * 100f / Maximum));
            }

            return local.ToString();
        }
        public object ConvertBack(string value, bool usePercentage, Type targetType)
        {
            value = value.Replace(_percentageString, "");

            // Integer style with the invariant culture accepts whitespace and a sign but no
            // decimal point, so "12.5" fails; for other target types a failed parse leaves local
            // at 0, which goes on through scaling and clamping.
            if (!double.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out double local))
            {
                if (targetType == typeof(byte?))
                {
                    return null;
                }

                if (targetType == typeof(byte))
                {
                    return (byte)0;
                }
            }

            if (usePercentage)
            {
                // Inverse of Convert's scaling: "50" with a maximum of 255 gives 127.5, which
                // Math.Round takes to the even neighbour 128.
                local = Math.Round(local * Maximum / 100f);
            }

            if (local < 0)
            {
                local = 0;
            }

            if (local > Maximum)
            {
                local = Maximum;
            }

            if (targetType == typeof(byte?))
            {
                return (byte)local;
            }

            if (targetType == typeof(byte))
            {
                return (byte)local;
            }

            return local;
        }
    }
}
