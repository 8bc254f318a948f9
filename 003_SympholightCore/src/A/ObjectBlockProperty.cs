/*
 * Exposes the shared object data type as an object-to-object block data type.
 */
namespace A;

internal static class ObjectBlockProperty
{
    public static readonly SympholightCore.Workflow.Model.DataTypes.IBlockDataType<object, object> DataType = ObjectBlockDataType.Instance;
}
