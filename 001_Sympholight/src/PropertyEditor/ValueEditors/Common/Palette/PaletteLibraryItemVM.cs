namespace Sympholight.PropertyEditor.ValueEditors.Common.Palette
{
    /// <summary>
    /// A colour of the palette library as the palette shows it.
    /// </summary>
    public class PaletteLibraryItemVM : PaletteLibraryItemVMBase<PaletteLibraryItem>
    {
        public PaletteLibraryItemVM(PaletteLibraryItem item, bool userCreated)
            : base(item, userCreated)
        {
        }
    }
}
