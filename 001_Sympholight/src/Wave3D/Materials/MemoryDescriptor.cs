namespace Sympholight.Wave3D.Materials
{
    /// <summary>
    /// Where a device's pixels lie in the LED texture: the area from (X0, Y0) to (X1, Y1) in
    /// texture coordinates, its width and height in pixels, and the device's width and height,
    /// whose ratio decides how the area is stretched over the device's faces.
    /// </summary>
    public class MemoryDescriptor
    {
        public float X0 { get; set; }

        public float Y0 { get; set; }

        public float X1 { get; set; }

        public float Y1 { get; set; }

        public float PxlWidth { get; set; }

        public float PxlHeight { get; set; }

        public double DeviceWidth { get; set; }

        public double DeviceHeight { get; set; }
    }
}
