using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
    /// <summary>
    /// The day-light block's passive Int64 input that the static constructor builds.
    /// </summary>
    static partial class DayLightBlockDescriptors
    {
        public static readonly Int64PortDescriptor xf;
    }
}
