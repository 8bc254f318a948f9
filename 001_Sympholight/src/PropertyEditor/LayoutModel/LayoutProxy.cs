using System.ComponentModel;
using Torverex.Devices.Arrangement;

namespace Sympholight.PropertyEditor.LayoutModel
{
    /// <summary>
    /// The properties of a <see cref="Layout"/> that the property grid shows.
    /// </summary>
    public sealed class LayoutProxy
    {
        private readonly Layout _layout;

        public LayoutProxy(Layout layout)
        {
            _layout = layout;
        }

        [Category("General")]
        [DisplayName("Name")]
        [Description("The name of the layout.")]
        public string Name
        {
            get => _layout.Name;
            set => _layout.Name = value;
        }

        [Category("Grid")]
        [DisplayName("Grid cell size X")]
        [Description("The width of a grid cell.")]
        public double GridCellSizeX
        {
            get => _layout.GridCellSizeX;
            set => _layout.GridCellSizeX = value;
        }

        [Category("Grid")]
        [DisplayName("Grid cell size Y")]
        [Description("The height of a grid cell.")]
        public double GridCellSizeY
        {
            get => _layout.GridCellSizeY;
            set => _layout.GridCellSizeY = value;
        }
    }
}
