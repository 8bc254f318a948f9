namespace Torverex.Devices.Rdm.Enum
{
    /// <summary>
    /// Which RDM commands a parameter of a device answers: read only (GET) or read and write
    /// (GET and SET).
    /// </summary>
    public enum RdmAccessibilityClass
    {
        Get = 1,
        GetSet = 3
    }
}
