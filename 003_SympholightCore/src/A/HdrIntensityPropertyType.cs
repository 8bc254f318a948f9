using Torverex.Scripting.Compatibility;

namespace A;

/// <summary>
/// Holds the shared data type used by intensity properties.
/// </summary>
internal static class HdrIntensityPropertyType
{
    public static readonly ValueTypeBlockDataType<HdrIntensity> DataType = SympholightCore.Content.Workflow.HdrIntensityDataType.Instance;
}
