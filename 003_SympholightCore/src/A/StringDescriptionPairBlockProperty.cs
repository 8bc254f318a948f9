using Torverex.Base.Data;

namespace A;

/// <summary>
/// Holds the shared data type used by StringDescriptionPair properties.
/// </summary>
internal static class StringDescriptionPairBlockProperty
{
    public static readonly ZEM<StringDescriptionPair> DataType = OEM.ld;
}
