using System;

namespace Torverex.Devices.Arrangement
{
    /// <summary>
    /// An element placed on a layout: a fixture, an image or a label. Pan, tilt and roll are kept
    /// as rotations about Z, Y and X.
    /// </summary>
    public abstract class LayoutElement
    {
        /// <summary>
        /// The smallest and largest size an element can be given (as the layout's resize handles
        /// allow).
        /// </summary>
        public const double MinSize = 0.01;

        public const double MaxSize = 1000;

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

        /// <summary>
        /// The element's size along X, Y and Z; a fixture's size is its scale.
        /// </summary>
        public virtual double Width { get => ScaleX; set => ScaleX = value; }

        public virtual double Height { get => ScaleY; set => ScaleY = value; }

        public virtual double Depth { get => ScaleZ; set => ScaleZ = value; }

        public bool IsVisible { get; set; }

        public bool IsLocked { get; set; }
    }
}
