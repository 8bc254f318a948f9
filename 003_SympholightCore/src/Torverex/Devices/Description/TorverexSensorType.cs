namespace Torverex.Devices.Description
{
    /// <summary>
    /// What a sensor value of a device measures (SymplTrace sensor boxes and controllers, DALI
    /// sensors).
    /// </summary>
    public enum TorverexSensorType
    {
        Unknown = 0,
        Current,
        Proximity,
        Ultrasonics,
        VibrationSensor,
        ActivePower,
        AmpereValue,
        AmpereView,
        ProximitySensor,
        RelayState,
        RelayView,
        Voltage,
        VoltageAmplitude,
        VoltageView,
        LightView,
        PowerConsumptionView,
        SensorBoxAmpere,
        SensorBoxPowerConsumption,
        SensorBoxProximity,
        SensorBoxVoltage,
        ElectricPowerCurrent,
        LightLuminenceCurrent,
        LightLuxCurrent,
        MovementCounter
    }
}
