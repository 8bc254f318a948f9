using Torverex.Scripting.Compatibility;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors;

/// <summary>
/// Descriptor for an HdrIntensity property whose design-time and runtime values share one type,
/// using the HdrIntensityPropertyType.DataType data type.
/// </summary>
public sealed class HdrIntensityBlockPropertyDescriptor : ValueTypeBlockPropertyDescriptor<HdrIntensity>
{
    public HdrIntensityBlockPropertyDescriptor(string identifier, string displayName, HdrIntensity value, WorkflowPropertyAccess access, string description, string category = null, params IBlockDataType[] additionalDataTypes)
        : base(identifier, displayName, A.HdrIntensityPropertyType.DataType, value, access, description, category, additionalDataTypes)
    {
    }
}
