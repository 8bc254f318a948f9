using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// Event ports that blocks of several types carry.
    /// </summary>
    public static class EventPortDescriptors
    {
        /// <summary>
        /// The event input that makes a block run.
        /// </summary>
        public static readonly EventInPortDescriptor Trigger = new EventInPortDescriptor(WorkflowViewModelRes.EventTrigger,
            WorkflowViewModelRes.EventTrigger,
            null);
    }
}
