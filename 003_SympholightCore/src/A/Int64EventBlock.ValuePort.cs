using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
    /// <summary>
    /// The block's Int64 value output that the static constructor builds beside its event.
    /// </summary>
    internal static partial class Int64EventBlock
    {
        public static readonly Int64PortDescriptor ud;
    }
}
