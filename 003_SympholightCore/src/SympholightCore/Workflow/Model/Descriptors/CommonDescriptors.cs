namespace SympholightCore.Workflow.Model.Descriptors
{
    /// <summary>
    /// Ports that any block type may carry: an input that enables or disables the block, and an
    /// output that reports whether it is enabled.
    /// </summary>
    public static class CommonDescriptors
    {
        public static readonly IPortDescriptor EnablePort = new BoolPortDescriptor("Enable", "Enable", PortDirection.In);

        public static readonly IPortDescriptor IsEnabledPort = new BoolPortDescriptor("IsEnabled", "IsEnabled", PortDirection.Out);
    }
}
