using System;

namespace Sympholight.Wave3D.Tools
{
    /// <summary>
    /// One bit per axis: X = 1, Y = 2, Z = 4; the combined members are bitwise ORs, e.g. XZ = 1
    /// | 4 = 5 and XYZ = 7. Test for a single axis with HasFlag.
    /// </summary>
    [Flags]
    public enum Axes
    {
        /// <summary>
        /// There is not any specific axis.
        /// </summary>
        None = 0x00000000,

        /// <summary>
        /// Axis X 
        /// </summary>
        X = 0x00000001,

        /// <summary>
        /// Axis Y 
        /// </summary>
        Y = 0x00000002,

        /// <summary>
        /// Axis X and Y together. 
        /// </summary>
        XY = X | Y,

        /// <summary>
        /// Axis Z 
        /// </summary>
        Z = 0x00000004,

        /// <summary>
        /// Axis X and Z together.
        /// </summary>
        XZ = X | Z,

        /// <summary>
        /// Axis Y and Z together.
        /// </summary>
        YZ = Y | Z,

        /// <summary>
        /// All the axis. X, Y and Z.
        /// </summary>
        XYZ = XY | Z
    }
}
