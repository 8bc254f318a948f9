namespace SympholightCore.Workflow.Blocks.Dali
{
    /// <summary>
    /// Timings of the DALI input devices as the sensor blocks use them.
    /// </summary>
    internal static class DaliDevicesInfo
    {
        /// <summary>
        /// How long an occupancy sensor reports presence after its last detection, in
        /// milliseconds: the default hold time of an occupancy sensor (15 minutes, as the
        /// HoldTimer attribute of the standard occupancy sensor type has it).
        /// </summary>
        public const double DaliSensorTimer = 15 * 60 * 1000;
    }
}
