namespace SympholightCore.Workflow.Model.Descriptors
{
    /// <summary>
    /// Event ports that blocks which act once per event share: the input that makes the block run
    /// and the output it fires when it is done, so that a chain of blocks continues.
    /// </summary>
    public static class CommonBlockDescriptors
    {
        public static readonly IPortDescriptor InputPortDescriptor = CommonPortDescriptors.EventInput;

        public static readonly IPortDescriptor ContinuePortDescriptor = new EventOutPortDescriptor("Continue", "Continue");
    }
}
