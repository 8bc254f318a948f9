namespace Sympholight.PropertyEditor.ValueEditors.Common.Palette
{
    /// <summary>
    /// The user's library of named palette colours (<see cref="PaletteLibraryItem"/> elements).
    /// </summary>
    public sealed class PaletteLibrary : PaletteLibraryBase<PaletteLibraryItem>
    {
        public static readonly string XML_ELEMENT_PALETTE_LIBRARY = "PaletteLibrary";

        private static PaletteLibrary instance;

        private PaletteLibrary()
            : base("PaletteLibrary.xml", XML_ELEMENT_PALETTE_LIBRARY, PaletteLibraryItem.XML_ELEMENT_PALETTE_LIBRARY_ITEM, PaletteLibraryItem.CreateFromXML, (item, writer) => item.WriteElement(writer))
        {
        }

        public static PaletteLibrary Instance => instance ?? (instance = new PaletteLibrary());
    }
}
