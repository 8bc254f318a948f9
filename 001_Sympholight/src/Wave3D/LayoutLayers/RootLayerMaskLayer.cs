/*
 * Binds a layout layer to one root-layer flag and writes the layer's lock and visibility state
 * into the layout's IsLocked and IsVisible flag fields.
 */
using System.Collections.Generic;
using Torverex.Devices.Arrangement;
using Sympholight.Wave3D.LayoutLayers;

namespace Sympholight.Wave3D.LayoutLayers {
    /// <summary>
    /// Layer für eine RootLayerMask
    /// </summary>
    sealed class RootLayerMaskLayer : LayoutLayer {
        /// <summary>
        /// The flag this layer controls; it also supplies the layer name through ToString in the
        /// constructor.
        /// </summary>
        readonly LayoutRootLayers _rootLayer;

        public RootLayerMaskLayer(LayoutRootLayers rootLayer, Layout layout, ILayoutLayerManager layerManager,
            IList<ILayoutLayerElement> elements = null, IList<ILayoutLayer> layers = null,
            LayoutLayerVisible visible = LayoutLayerVisible.Visible,
            LayoutLayerAccess access = LayoutLayerAccess.Unlocked)
            : base(rootLayer.ToString(), layout, layerManager, elements, layers, visible, access) {
            _rootLayer = rootLayer;
        }

        protected override void StoreLock() {
            if (Locked == LayoutLayerAccess.Locked) {
                // Bitwise set and clear touch only this layer's bits. For example, with IsLocked
                // holding A|B and _rootLayer equal to B, unlocking leaves A.
                Layout.IsLocked |= _rootLayer;
            } else {
                Layout.IsLocked &= ~_rootLayer;
            }
        }

        protected override void StoreVisible() {
            // Same pattern as StoreLock, applied to the visibility flags.
            if (Visible == LayoutLayerVisible.Visible) {
                Layout.IsVisible |= _rootLayer;
            } else {
                Layout.IsVisible &= ~_rootLayer;
            }
        }
    }
}
