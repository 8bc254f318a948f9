/*
 * Exposes the shared HdrIntensityBlockDataType instance as the data type for HdrIntensity
 * properties.
 */
using Torverex.Scripting.Compatibility;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors
{
    internal static class HdrIntensityBlockProperty
    {
        public static readonly ValueTypeBlockDataType<HdrIntensity> Type = HdrIntensityBlockDataType.Instance;
    }
}
