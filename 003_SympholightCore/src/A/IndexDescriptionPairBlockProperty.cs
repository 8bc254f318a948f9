/*
 * Exposes the IndexDescriptionPair value data type through one static read-only field.
 */
using Torverex.Base.Data;

namespace A;

internal static class IndexDescriptionPairBlockProperty
{
    public static readonly ValueTypeBlockDataType<IndexDescriptionPair> DataType = MEM.lb;
}
