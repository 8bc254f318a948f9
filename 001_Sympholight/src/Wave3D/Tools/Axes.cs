using System;

namespace Sympholight.Wave3D.Tools
{
    /// <summary>
    /// One bit per axis: X = 1, Y = 2, Z = 4; the combined members are bitwise ORs, e.g. AxisXZ = 1
    /// | 4 = 5 and AxisXYZ = 7. Test for a single axis with HasFlag.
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
        AxisX = 0x00000001,

        /// <summary>
        /// Axis Y 
        /// </summary>
        AxisY = 0x00000002,

        /// <summary>
        /// Axis X and Y together. 
        /// </summary>
        AxisXY = AxisX | AxisY,

        /// <summary>
        /// Axis Z 
        /// </summary>
        AxisZ = 0x00000004,

        /// <summary>
        /// Axis X and Z together.
        /// </summary>
        AxisXZ = AxisX | AxisZ,

        /// <summary>
        /// Axis Y and Z together.
        /// </summary>
        AxisYZ = AxisY | AxisZ,

        /// <summary>
        /// All the axis. X, Y and Z.
        /// </summary>
        AxisXYZ = AxisXY | AxisZ
    }
}
