/*
 * Exposes the MediaLibraryImageItem value data type through one static read-only field.
 */
using Torverex.Content.MediaLibrary;

namespace A;

internal static class MediaLibraryImageItemBlockProperty
{
    public static readonly ValueTypeBlockDataType<MediaLibraryImageItem> DataType = QBM.ks;
}
