namespace SympholightCore.Workflow.Model.Descriptors
{
    /// <summary>
    /// Data ports shared by the device switch blocks: the output that reports whether the block's
    /// device is there (online and available).
    /// </summary>
    public static class DataPortDescriptors
    {
        public static readonly BoolPortDescriptor BooleanOutputPort = new BoolPortDescriptor("Output", "Output", PortDirection.Out);
    }
}
