namespace Torverex.Base.Data.Arrangement
{
    /// <summary>
    /// A rectangle of a layout, with Y growing upwards: Bottom is the lower edge, Top the upper.
    /// </summary>
    public struct Rect2D
    {
        public Rect2D(double left, double bottom, double width, double height)
        {
            Left = left;
            Bottom = bottom;
            Width = width;
            Height = height;
        }

        public double Left { get; }

        public double Bottom { get; }

        public double Width { get; }

        public double Height { get; }

        public double Right => Left + Width;

        public double Top => Bottom + Height;
    }
}
