namespace SympholightCore.Workflow.Model.Descriptors
{
    /// <summary>
    /// Ports that any block type may carry, under the names the engine reads them: the input that
    /// enables or disables the block and the output that reports whether it is enabled, the shared
    /// bool ports of <see cref="A.BoolPortDescriptors"/>.
    /// </summary>
    public static class CommonDescriptors
    {
        public static readonly IPortDescriptor EnablePort = A.BoolPortDescriptors.xn;

        public static readonly IPortDescriptor IsEnabledPort = A.BoolPortDescriptors.xo;
    }
}
