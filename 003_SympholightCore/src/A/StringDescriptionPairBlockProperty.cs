/*
 * Exposes the shared StringDescriptionPair data type, typed with StringDescriptionPair for both
 * design-time and runtime values, through one static field.
 */
using Torverex.Base.Data;

namespace A;

internal static class StringDescriptionPairBlockProperty
{
    public static readonly SympholightCore.Workflow.Model.DataTypes.IBlockDataType<StringDescriptionPair, StringDescriptionPair> DataType = SympholightCore.Workflow.Model.DataTypes.StringDescriptionPairDataType.Instance;
}
