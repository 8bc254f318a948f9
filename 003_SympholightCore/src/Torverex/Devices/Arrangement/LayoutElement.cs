using System;

namespace Torverex.Devices.Arrangement
{
    /// <summary>
    /// An element placed on a layout: a fixture, an image or a label. Pan, tilt and roll are kept
    /// as rotations about Z, Y and X.
    /// </summary>
    public abstract class LayoutElement
    {
        private readonly Layout layout;
        private readonly Guid id;

        protected LayoutElement(Layout layout, Guid id, double posX, double posY, double posZ, double pan, double tilt, double roll)
        {
            this.layout = layout;
            this.id = id;
            PosX = posX;
            PosY = posY;
            PosZ = posZ;
            RotZ = pan;
            RotY = tilt;
            RotX = roll;
            ScaleX = 1;
            ScaleY = 1;
            ScaleZ = 1;
            IsVisible = true;
        }

        public Layout Layout => layout;

        public virtual Guid Id => id;

        public double PosX { get; set; }

        public double PosY { get; set; }

        public double PosZ { get; set; }

        public double RotX { get; set; }

        public double RotY { get; set; }

        public double RotZ { get; set; }

        public double ScaleX { get; set; }

        public double ScaleY { get; set; }

        public double ScaleZ { get; set; }

        public bool IsVisible { get; set; }

        public bool IsLocked { get; set; }
    }
}
