namespace SympholightCore.Workflow.Model.Descriptors
{
    /// <summary>
    /// Properties that blocks of several kinds may carry. The RDM sender reads whether the RDM
    /// sub-device index is to be incremented; it is off unless a block sets it.
    /// </summary>
    public static class GeneralBlockDescriptors
    {
        public static readonly BoolBlockPropertyDescriptor IsRdmSubDeviceIndexToBeIncremented = new BoolBlockPropertyDescriptor("IsRdmSubDeviceIndexToBeIncremented", "IsRdmSubDeviceIndexToBeIncremented", false, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "IsRdmSubDeviceIndexToBeIncremented");
    }
}
