namespace Sympholight.PropertyEditor.SystemModel
{
    /// <summary>
    /// Display settings of the device property grid.
    /// </summary>
    internal static class DataGrid
    {
        /// <summary>
        /// The number of decimal places a calculated rotation (in degrees) is shown with. The
        /// product's value is not in this tree: 0 leaves the rounding accessor's default.
        /// </summary>
        public const int CalculatedRotationDegreeDigits = 0;
    }
}
