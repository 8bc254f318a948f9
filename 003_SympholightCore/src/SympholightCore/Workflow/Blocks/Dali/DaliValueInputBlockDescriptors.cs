using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Dali
{
    /// <summary>
    /// Ports and properties of the input blocks of DALI input devices that report a value (generic
    /// and absolute input): the value with its range, the raw event value and resolution, and an
    /// event on each update; the value as a percentage of its maximum on request.
    /// </summary>
    internal static class DaliValueInputBlockDescriptors
    {
        public static readonly DoublePortDescriptor ValuePort = new DoublePortDescriptor("Value", "Value", PortDirection.Out);
        public static readonly DoublePortDescriptor ValueMinPort = new DoublePortDescriptor("ValueMin", "ValueMin", PortDirection.Out);
        public static readonly DoublePortDescriptor ValueMaxPort = new DoublePortDescriptor("ValueMax", "ValueMax", PortDirection.Out);
        public static readonly Int64PortDescriptor RawValuePort = new Int64PortDescriptor("RawValue", "RawValue", PortDirection.Out);
        public static readonly Int64PortDescriptor ResolutionPort = new Int64PortDescriptor("Resolution", "Resolution", PortDirection.Out);
        public static readonly EventOutPortDescriptor UpdatePort = new EventOutPortDescriptor("Update", "Update");

        public static readonly BoolBlockPropertyDescriptor PercentModeProperty =
            new BoolBlockPropertyDescriptor("PercentMode", "PercentMode", false, WorkflowPropertyAccess.DesignTimeRuntimeReadable, string.Empty);
    }
}
