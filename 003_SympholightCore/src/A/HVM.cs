using Torverex.Scripting.Compatibility;

namespace A;

/// <summary>
/// Holds the shared data type used by intensity properties.
/// </summary>
internal static class HVM
{
    public static readonly ZEM<HdrIntensity> K = SympholightCore.Content.Workflow.HdrIntensityDataType.Instance;
}
