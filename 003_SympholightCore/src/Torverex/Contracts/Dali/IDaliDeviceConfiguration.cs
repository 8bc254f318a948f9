namespace Torverex.Contracts.Dali
{
    /// <summary>
    /// A configuration to assign to a DALI device of a line (see IDaliAccessProvider).
    /// </summary>
    public interface IDaliDeviceConfiguration
    {
        DaliDeviceTypes DeviceType { get; }
    }
}
