namespace Torverex.Contracts.Dali
{
    /// <summary>
    /// The instance types of a DALI input device (IEC 62386-103): the number is the instance type
    /// the device reports.
    /// </summary>
    public enum InputInstanceTypes
    {
        AbstractInput = 0,
        PushButton = 1,

        /// <summary>
        /// An absolute input device (a switch or slider).
        /// </summary>
        Switch = 2,
        Motion = 3,

        /// <summary>
        /// Another name of <see cref="Motion"/>: occupancy sensors are instance type 3.
        /// </summary>
        OccupancySensor = Motion,
        LightSensor = 4
    }
}
