using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
    /// <summary>
    /// The bool output that the static constructor builds and pushes again after a pause.
    /// </summary>
    static partial class ResumableBoolPortDescriptors
    {
        public static readonly BoolPortDescriptor K;
    }
}
