namespace A;

/// <summary>
/// Holds the shared data type used by string properties.
/// </summary>
internal static class StringBlockProperty
{
    public static readonly ZEM<string> DataType = GBM.ky;
}
