/*
 * Exposes the shared Int64 data type as a long-to-long block data type.
 */
namespace A;

internal static class Int64BlockProperty
{
    public static readonly SympholightCore.Workflow.Model.DataTypes.IBlockDataType<long, long> DataType = Int64BlockDataType.Instance;
}
