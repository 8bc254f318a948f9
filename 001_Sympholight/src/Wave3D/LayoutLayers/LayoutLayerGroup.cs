using System;
using System.Linq;
using Torverex.Devices.Arrangement;

namespace Sympholight.Wave3D.LayoutLayers
{
    /// <summary>
    /// One layout group as a single entry of the layer tree; its lock and visibility are kept on
    /// the group, and its elements are the layout elements the group's items point at.
    /// </summary>
    public sealed class LayoutLayerGroup : LayoutLayerElement
    {
        private readonly LayoutGroup group;

        public LayoutLayerGroup(LayoutGroup group, ILayoutLayerManager layerManager, ILayoutLayer parent = null)
            : base(layerManager, parent,
                group.IsVisible ? LayoutLayerVisible.Visible : LayoutLayerVisible.Hidden,
                group.IsLocked ? LayoutLayerAccess.Locked : LayoutLayerAccess.Unlocked)
        {
            this.group = group;
        }

        public override Guid ID => group.ID;

        /// <summary>
        /// IDs of the layout elements of the group; item indices outside the layout are skipped.
        /// </summary>
        public Guid[] GetElements()
        {
            var layoutElements = group.Layout.Elements;
            return group.Items.Where(i => i >= 0 && i < layoutElements.Count).Select(i => layoutElements[i].Id).ToArray();
        }

        protected override void StoreLock()
        {
            group.IsLocked = Locked == LayoutLayerAccess.Locked;
        }

        protected override void StoreVisible()
        {
            group.IsVisible = Visible == LayoutLayerVisible.Visible;
        }
    }
}
