namespace A;

/// <summary>
/// Holds the shared data type used by nullable double properties.
/// </summary>
internal static class NullableDoubleBlockProperty
{
    public static readonly ZEM<double?> DataType = NullableDoubleBlockDataType.Instance;
}
