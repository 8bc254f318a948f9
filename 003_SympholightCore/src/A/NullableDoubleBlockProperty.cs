/*
 * Exposes the shared nullable double data type through one static field.
 */
namespace A;

internal static class NullableDoubleBlockProperty
{
    public static readonly ValueTypeBlockDataType<double?> DataType = NullableDoubleBlockDataType.Instance;
}
