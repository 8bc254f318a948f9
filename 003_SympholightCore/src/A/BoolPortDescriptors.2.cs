using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
    /// <summary>
    /// The shared enable ports that the static constructor builds: the bool input and output.
    /// </summary>
    static partial class BoolPortDescriptors
    {
        public static readonly BoolPortDescriptor xn;
        public static readonly BoolPortDescriptor xo;
    }
}
