using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
    internal static partial class Int64InputsBlock
    {
        public static readonly Int64PortDescriptor ug;

        public static readonly Int64PortDescriptor E;

        public static readonly Int64PortDescriptor I;

        public static readonly BoolPortDescriptor uh;

        public static readonly Int64PortDescriptor K;
    }
}
