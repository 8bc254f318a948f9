namespace SympholightCore.Workflow.Model.Descriptors
{
    /// <summary>
    /// The shared output port on which a block reports, as text, how its device is doing.
    /// </summary>
    public static class HealthReportOutPort
    {
        public static readonly StringPortDescriptor Instance = new StringPortDescriptor("HealthReport", "Health Report", PortDirection.Out, AllowedPortModes.Active);
    }
}
