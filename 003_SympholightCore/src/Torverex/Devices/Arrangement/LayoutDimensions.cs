namespace Torverex.Devices.Arrangement
{
    /// <summary>
    /// The number of dimensions of a layout (<see cref="Layout.Dimensions"/>).
    /// </summary>
    public enum LayoutDimensions
    {
        Layout2D = 2,
        Layout3D = 3
    }
}
