using System.Collections.Generic;
using Torverex.Devices.Arrangement;

namespace Sympholight.Wave3D.LayoutLayers
{
    /// <summary>
    /// Top of one layout's layer tree; the layout's own states live in its root mask layers
    /// below, so this layer stores nothing itself.
    /// </summary>
    public sealed class LayoutLayerRoot : LayoutLayer
    {
        public LayoutLayerRoot(Layout layout, ILayoutLayerManager layerManager,
            IList<ILayoutLayerElement> elements = null, IList<ILayoutLayer> sublayers = null)
            : base(layout.Name, layout, layerManager, elements, sublayers)
        {
        }

        public override System.Guid ID => Layout.ID;

        protected override void StoreLock()
        {
        }

        protected override void StoreVisible()
        {
        }
    }
}
