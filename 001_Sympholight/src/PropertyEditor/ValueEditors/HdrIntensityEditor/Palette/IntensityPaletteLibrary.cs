using Sympholight.PropertyEditor.ValueEditors.Common.Palette;

namespace Sympholight.PropertyEditor.ValueEditors.HdrIntensityEditor.Palette
{
    /// <summary>
    /// The user's library of named intensities, the intensity palette
    /// (<see cref="IntensityPaletteLibraryItem"/> elements).
    /// </summary>
    public sealed class IntensityPaletteLibrary : PaletteLibraryBase<IntensityPaletteLibraryItem>
    {
        public static readonly string XML_ELEMENT_INTENSITY_PALETTE_LIBRARY = "IntensityPaletteLibrary";

        private static IntensityPaletteLibrary instance;

        private IntensityPaletteLibrary()
            : base("IntensityPaletteLibrary.xml", XML_ELEMENT_INTENSITY_PALETTE_LIBRARY, IntensityPaletteLibraryItem.XML_ELEMENT_INTENSITY_PALETTE_LIBRARY_ITEM, IntensityPaletteLibraryItem.CreateFromXML, (item, writer) => item.WriteElement(writer))
        {
        }

        public static IntensityPaletteLibrary Instance => instance ?? (instance = new IntensityPaletteLibrary());
    }
}
