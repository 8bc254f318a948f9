namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// The mode a data port is in; the values match <see cref="AllowedPortModes"/>, so a mode can
    /// be tested against the modes a port allows.
    /// </summary>
    public enum PortMode
    {
        Active = AllowedPortModes.Active,
        Passive = AllowedPortModes.Passive
    }
}
