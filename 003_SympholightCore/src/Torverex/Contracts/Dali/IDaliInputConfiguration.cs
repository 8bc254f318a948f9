namespace Torverex.Contracts.Dali
{
    /// <summary>
    /// The configuration of a DALI input device: the types of its instances (in instance number
    /// order) and the settings of each instance. A setter returns false for an instance the device
    /// does not have or of another type.
    /// </summary>
    public interface IDaliInputConfiguration : IDaliDeviceConfiguration
    {
        InputInstanceTypes[] Instances { get; }

        /// <summary>
        /// The poll interval of the instance's value, in seconds.
        /// </summary>
        bool SetInstanceValueRefreshRate(byte instanceNo, uint value);

        bool SetInstanceEventFilter(byte instanceNo, uint filter);

        bool SetLightSensorReportTimer(byte instanceNo, byte value);

        bool SetLightSensorHysteresis(byte instanceNo, byte value);

        bool SetLightSensorDeadtimeTimer(byte instanceNo, byte value);

        bool SetLightSensorHysteresisMin(byte instanceNo, byte value);

        bool SetPushButtonShortTimer(byte instanceNo, byte value);

        bool SetPushButtonDoubleTimer(byte instanceNo, byte value);

        bool SetPushButtonRepeatTimer(byte instanceNo, byte value);

        bool SetPushButtonStuckTimer(byte instanceNo, byte value);

        bool SetPushButtonEventFilter(byte instanceNo, bool onButtonReleased, bool onButtonPressed, bool onShortPress, bool onDoublePress,
            bool onLongPressStart, bool onLongPressRepeat, bool onLongPressStop, bool onButtonStuckOrFree);

        bool SetOccupancySensorHoldTimer(byte instanceNo, byte value);

        bool SetOccupancySensorReportTimer(byte instanceNo, byte value);

        bool SetOccupancySensorDeadtimeTimer(byte instanceNo, byte value);

        bool SetOccupancySensorEventFilter(byte instanceNo, bool onOccupied, bool onVacant, bool onRepeat, bool onMovement, bool onNoMovement);
    }
}
