namespace Torverex.Devices.Contracts.Internal.Configuration.Types
{
    /// <summary>
    /// The type of a bus of the system model.
    /// </summary>
    public interface IBusType
    {
        string Name { get; }
    }
}
