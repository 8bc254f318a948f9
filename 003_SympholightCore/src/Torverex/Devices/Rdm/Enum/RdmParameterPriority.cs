namespace Torverex.Devices.Rdm.Enum
{
    /// <summary>
    /// The priority with which the RDM scheduler reads a parameter; 0 is the scheduler's default.
    /// Stored by name in the show file.
    /// </summary>
    public enum RdmParameterPriority
    {
        Default = 0,
        Low = 1,
        Normal = 2,
        High = 3
    }
}
