namespace Torverex.Base.Data.Arrangement
{
    /// <summary>
    /// A box of a 3D layout: Left, Bottom and Back are its lowest X, Y and Z.
    /// </summary>
    public struct Cube3D
    {
        public Cube3D(double left, double bottom, double back, double sizeX, double sizeY, double sizeZ)
        {
            Left = left;
            Bottom = bottom;
            Back = back;
            SizeX = sizeX;
            SizeY = sizeY;
            SizeZ = sizeZ;
        }

        public double Left { get; }

        public double Bottom { get; }

        public double Back { get; }

        public double SizeX { get; }

        public double SizeY { get; }

        public double SizeZ { get; }

        public double CenterX => Left + SizeX / 2;

        public double CenterY => Bottom + SizeY / 2;

        public double CenterZ => Back + SizeZ / 2;

        public double Right => Left + SizeX;

        public double Top => Bottom + SizeY;

        public double Front => Back + SizeZ;

        /// <summary>
        /// The box of size zero at the origin.
        /// </summary>
        public static Cube3D Empty => default(Cube3D);
    }
}
