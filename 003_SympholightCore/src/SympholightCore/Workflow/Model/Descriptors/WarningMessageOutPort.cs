namespace SympholightCore.Workflow.Model.Descriptors
{
    /// <summary>
    /// The shared output port on which a block reports its last warning as text.
    /// </summary>
    public static class WarningMessageOutPort
    {
        public static readonly StringPortDescriptor Instance = new StringPortDescriptor("WarningMessage", "Warning Message", PortDirection.Out, AllowedPortModes.Active);
    }
}
