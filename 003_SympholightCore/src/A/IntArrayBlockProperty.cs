/*
 * Exposes the shared int array data type through one static read-only field.
 */
namespace A;

internal static class IntArrayBlockProperty
{
    public static readonly ValueTypeBlockDataType<int[]> DataType = IntArrayBlockDataType.Instance;
}
