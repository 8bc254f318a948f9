/*
 * Lists four data types, with BoolBlockDataType.Instance first, as a fixed array.
 */
using SympholightCore.Workflow.Model.DataTypes;

namespace A;

internal static class PrimitiveBlockDataTypes
{
    public static readonly IBlockDataType[] All = new IBlockDataType[4] { BoolBlockDataType.Instance, BBM.kn, HBM.kq, GBM.ky };
}
