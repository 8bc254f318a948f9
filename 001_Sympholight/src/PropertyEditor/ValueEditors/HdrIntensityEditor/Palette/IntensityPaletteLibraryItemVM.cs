using Sympholight.PropertyEditor.ValueEditors.Common.Palette;

namespace Sympholight.PropertyEditor.ValueEditors.HdrIntensityEditor.Palette
{
    /// <summary>
    /// An intensity of the intensity palette library as the palette shows it.
    /// </summary>
    public class IntensityPaletteLibraryItemVM : PaletteLibraryItemVMBase<IntensityPaletteLibraryItem>
    {
        public IntensityPaletteLibraryItemVM(IntensityPaletteLibraryItem item, bool userCreated)
            : base(item, userCreated)
        {
        }
    }
}
