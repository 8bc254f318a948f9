/*
 * Exposes the shared ProPhotoColor data type through one static read-only field.
 */
using Torverex.Scripting.Compatibility;

namespace A;

internal static class ProPhotoColorBlockProperty
{
    public static readonly ValueTypeBlockDataType<ProPhotoColor> DataType = ProPhotoColorBlockDataType.Instance;
}
