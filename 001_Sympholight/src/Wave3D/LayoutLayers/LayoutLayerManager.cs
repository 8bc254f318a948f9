using System;
using System.Collections.Generic;
using System.Linq;
using A;
using Sympholight.Editor.Configuration.LayoutLayer.Layers;
using Sympholight.Interfaces.Wave3D.Config;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Interfaces.Dmx.Topology;

namespace Sympholight.Wave3D.LayoutLayers
{
    /// <summary>
    /// Keeps the layer tree of every layout (root, venue elements, groups, wires, images, labels)
    /// and the layer of the DMX busses, and answers which items are locked or hidden. A layout's
    /// tree is built on first use from the layout model; ClearLayout and a loaded show drop trees
    /// so they are built again from the models.
    /// </summary>
    public sealed class LayoutLayerManager : ILayoutLayerManager
    {
        /// <summary>
        /// A layer that only holds other entries and stores no state of its own.
        /// </summary>
        private sealed class ContainerLayer : LayoutLayer
        {
            public ContainerLayer(string name, Layout layout, ILayoutLayerManager layerManager)
                : base(name, layout, layerManager)
            {
            }

            protected override void StoreLock()
            {
            }

            protected override void StoreVisible()
            {
            }
        }

        /// <summary>
        /// The layers of one layout under its root.
        /// </summary>
        private sealed class LayoutLayers
        {
            public LayoutLayerRoot Root;
            public ILayoutLayer Groups;
            public ILayoutLayer Wires;
            public ILayoutLayer Images;
            public ILayoutLayer Labels;
            public readonly Dictionary<Guid, ILayoutLayer> GroupLayers = new Dictionary<Guid, ILayoutLayer>();
        }

        private readonly LayoutModel layoutModel;
        private readonly IWaveCanvasConfiguration canvasConfiguration;
        private readonly ISystemModel systemModel;
        private readonly IShowFileManager showFileManager;
        private readonly Dictionary<Guid, LayoutLayers> layouts = new Dictionary<Guid, LayoutLayers>();
        private readonly HashSet<Guid> lockedIds = new HashSet<Guid>();
        private ILayoutLayer dmxRootLayer;

        public LayoutLayerManager(LayoutModel layoutModel, IWaveCanvasConfiguration canvasConfiguration,
            ISystemModel systemModel, IShowFileManager showFileManager)
        {
            this.layoutModel = layoutModel;
            this.canvasConfiguration = canvasConfiguration;
            this.systemModel = systemModel;
            this.showFileManager = showFileManager;
            if (showFileManager != null)
                showFileManager.ShowLoaded += OnShowLoaded;
        }

        /// <summary>
        /// The layer of all DMX busses, one element per bus.
        /// </summary>
        public ILayoutLayer DmxRootLayer
        {
            get
            {
                if (dmxRootLayer == null)
                {
                    var layer = new BusConfigurationLayoutLayer(systemModel, this,
                        access: systemModel.BussesLocked ? LayoutLayerAccess.Locked : LayoutLayerAccess.Unlocked);
                    foreach (var bus in systemModel.Busses)
                        layer.Add(new BusConfigurationLayoutLayerElement(bus, this));
                    dmxRootLayer = layer;
                    layer.UpdateLock();
                }
                return dmxRootLayer;
            }
        }

        public void SetLockedState(Guid objectId, bool isLocked)
        {
            if (isLocked)
                lockedIds.Add(objectId);
            else
                lockedIds.Remove(objectId);
        }

        public bool IsLocked(Guid objectId)
        {
            if (lockedIds.Contains(objectId))
                return true;
            var layer = GetLayer(objectId);
            return layer != null && layer.ParentalLocked == LayoutLayerAccess.Locked;
        }

        public bool IsVisible(Guid objectId)
        {
            var layer = GetLayer(objectId);
            return layer == null || layer.ParentalVisible == LayoutLayerVisible.Visible;
        }

        /// <summary>
        /// A device is bus-locked when a locked bus has it in its slave role.
        /// </summary>
        public bool IsBusLocked(ISystemDevice device)
        {
            foreach (var bus in systemModel.Busses)
            {
                var devices = bus.GetRole(DmxBus.SlaveRole)?.Devices;
                if (devices != null && devices.Any(d => d.Device.ID == device.ID) && IsLocked(bus.ID))
                    return true;
            }
            return false;
        }

        public Guid[] FilterSelection(IList<LayoutElement> selectedDevices)
        {
            return FilterSelection(selectedDevices.Select(e => e.Id).ToArray());
        }

        public Guid[] FilterSelection(int[] indices, Layout layout)
        {
            return FilterSelection(indices.Where(i => i >= 0 && i < layout.Elements.Count).Select(i => layout.Elements[i].Id).ToArray());
        }

        /// <summary>
        /// Leaves out every ID that is locked or hidden, itself or through a parent layer.
        /// </summary>
        public Guid[] FilterSelection(params Guid[] selectedIds)
        {
            return selectedIds.Where(id => !IsLocked(id) && IsVisible(id)).ToArray();
        }

        public ILayoutLayer GetLayerGroup(LayoutGroup group)
        {
            ILayoutLayer layer;
            GetLayers(group.Layout).GroupLayers.TryGetValue(group.ID, out layer);
            return layer;
        }

        public ILayoutLayer GetLayerLayout(Layout layout) => GetLayers(layout).Root;

        public ILayoutLayer GetLayerGroups(Layout layout) => GetLayers(layout).Groups;

        public ILayoutLayer GetLayerWires(Layout layout) => GetLayers(layout).Wires;

        public ILayoutLayer GetLayerImages(Layout layout) => GetLayers(layout).Images;

        public ILayoutLayer GetLayerLabels(Layout layout) => GetLayers(layout).Labels;

        /// <summary>
        /// Looks the ID up in the trees of all layouts of the model and in the bus layer.
        /// </summary>
        public ILayoutLayerElement GetLayer(Guid id)
        {
            foreach (var layout in layoutModel.Layouts)
            {
                var element = GetLayers(layout).Root.GetElement(id);
                if (element != null)
                    return element;
            }
            return DmxRootLayer.GetElement(id);
        }

        /// <summary>
        /// Drops the trees of the given layouts; they are built again on the next use.
        /// </summary>
        public void ClearLayout(Layout[] layouts)
        {
            foreach (var layout in layouts)
            {
                LayoutLayers layers;
                if (!this.layouts.TryGetValue(layout.ID, out layers))
                    continue;
                foreach (var id in layers.Root.GetGuids())
                    lockedIds.Remove(id);
                layers.Root.Dispose();
                this.layouts.Remove(layout.ID);
            }
        }

        public void Dispose()
        {
            if (showFileManager != null)
                showFileManager.ShowLoaded -= OnShowLoaded;
            DropAll();
        }

        private void OnShowLoaded(object sender, EventArgs e)
        {
            DropAll();
        }

        private void DropAll()
        {
            foreach (var layers in layouts.Values)
                layers.Root.Dispose();
            layouts.Clear();
            dmxRootLayer?.Dispose();
            dmxRootLayer = null;
            lockedIds.Clear();
        }

        private LayoutLayers GetLayers(Layout layout)
        {
            LayoutLayers layers;
            if (layouts.TryGetValue(layout.ID, out layers))
                return layers;

            layers = new LayoutLayers { Root = new LayoutLayerRoot(layout, this) };

            var venue = MaskLayer(LayoutRootLayers.Venue, layout);
            foreach (var element in layout.Elements)
                venue.Add(new LayoutElementLayerElement(layout.ID, element, canvasConfiguration, this, null,
                    element.IsVisible ? LayoutLayerVisible.Visible : LayoutLayerVisible.Hidden,
                    element.IsLocked ? LayoutLayerAccess.Locked : LayoutLayerAccess.Unlocked));
            layers.Root.Add(venue);

            layers.Groups = new ContainerLayer(null, layout, this);
            foreach (var group in layout.Groups)
            {
                var groupLayer = new GroupLayoutLayer(group, this,
                    visible: group.IsVisible ? LayoutLayerVisible.Visible : LayoutLayerVisible.Hidden,
                    access: group.IsLocked ? LayoutLayerAccess.Locked : LayoutLayerAccess.Unlocked);
                layers.GroupLayers[group.ID] = groupLayer;
                layers.Groups.Add(groupLayer);
            }
            layers.Root.Add(layers.Groups);

            layers.Wires = new ContainerLayer(null, layout, this);
            layers.Root.Add(layers.Wires);
            layers.Images = MaskLayer(LayoutRootLayers.CanvasImages, layout);
            layers.Root.Add(layers.Images);
            layers.Labels = MaskLayer(LayoutRootLayers.CanvasLabels, layout);
            layers.Root.Add(layers.Labels);

            layouts[layout.ID] = layers;
            layers.Root.UpdateLock();
            return layers;
        }

        private ILayoutLayer MaskLayer(LayoutRootLayers rootLayer, Layout layout)
        {
            return new RootLayerMaskLayer(rootLayer, layout, this, null, null,
                (layout.IsVisible & rootLayer) != 0 ? LayoutLayerVisible.Visible : LayoutLayerVisible.Hidden,
                (layout.IsLocked & rootLayer) != 0 ? LayoutLayerAccess.Locked : LayoutLayerAccess.Unlocked);
        }
    }
}
