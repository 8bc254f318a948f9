/*
 * Builds a color stop that lies between two gradient stops, with a location that is checked
 * against fixed bounds and a color that can be replaced later.
 */
using System;
using System.Windows.Media;
using Torverex.Scripting.Compatibility;
using Sympholight.PropertyEditor.ValueEditors.GradientEditor;
using Sympholight.PropertyEditor.ValueEditors.GradientEditor.Photoshop;

namespace A
{
    internal sealed class MidpointColorStop
    {
        private ProPhotoColor color;
        private Int32 location;

        internal MidpointColorStop(Int32 location, ProPhotoColor color)
        {
            if (OF.IQ(67459) > location || OF.IQ(67463) < location)
            {
                throw new ArgumentOutOfRangeException(MF.IQ(144416), MF.IQ(144433));
            }
            this.Location = location;
            this.Color = color;
        }

        #region Internal API

        internal ProPhotoColor Color
        {
            get { return color; }
            set { color = value; }
        }
        internal Int32 Location
        {
            get { return location; }
            private set { location = value; }
        }

        #endregion

        #region Internal Static API

        internal static MidpointColorStop FromMidpoint(ColorStop right, ColorStop left)
        {
            // The arguments come right first, then left; a right stop placed before the left one
            // throws ArgumentException.
            if (right.Location < left.Location)
            {
                throw new ArgumentException(MF.IQ(152367));
            }

            // The span between the stops is scaled by right.Midpoint over OF.iqe(67447) and added
            // to left.Location. Math.Round uses banker's rounding, so an exact 2.5 becomes 2.
            Int32 position = (Int32)Math.Round(((right.Location - left.Location) * (right.Midpoint / OF.iqe(67447))) + left.Location);
            // The blend factor is fixed and does not depend on the midpoint.
            ProPhotoColor interpolated = ProPhotoColor.Interpolate(left.Color.ToProPhotoColor(), right.Color.ToProPhotoColor(), OF.iqd(67455));

            // The computed position still goes through the constructor's range check.
            return new MidpointColorStop(position, interpolated);
        }

        #endregion
    }
}
