namespace SympholightCore
{
    /// <summary>
    /// What a temperature sensor of this machine measures.
    /// </summary>
    internal enum TemperatureSensorType
    {
        Cpu,
        Apu
    }
}
