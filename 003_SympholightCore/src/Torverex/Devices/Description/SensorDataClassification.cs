namespace Torverex.Devices.Description
{
    /// <summary>
    /// Whether a sensor value is a reading of the device's own sensors or the detection of a
    /// tracking tag.
    /// </summary>
    public enum SensorDataClassification
    {
        Monitoring = 0,
        TrackingTagDetection
    }
}
