/*
 * Lists every primitive data type, followed by PBM.ku, in that order as one array.
 */
using SympholightCore.Workflow.Model.DataTypes;

namespace A;

internal static class PrimitiveAndObjectBlockDataTypes
{
    public static readonly IBlockDataType[] All = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Concat(PrimitiveBlockDataTypes.All, new IBlockDataType[1] { PBM.ku }));
}
