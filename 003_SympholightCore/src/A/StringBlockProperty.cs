/*
 * Exposes the shared string data type as a string-to-string block data type, read-only.
 */
namespace A;

internal static class StringBlockProperty
{
    public static readonly SympholightCore.Workflow.Model.DataTypes.IBlockDataType<string, string> DataType = SympholightCore.Workflow.Model.DataTypes.StringBlockDataType.Instance;
}
