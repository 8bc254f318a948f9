using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
    /// <summary>
    /// The event input that starts an inner block; it comes first on every such block.
    /// </summary>
    internal static class InnerBlockPortDescriptors
    {
        public static readonly EventInPortDescriptor Execute = new EventInPortDescriptor("Execute", "Execute");
    }
}
