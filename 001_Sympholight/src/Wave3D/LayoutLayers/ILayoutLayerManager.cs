/*
 * Manages layout layers. It answers lock, visibility and bus-lock queries for objects, filters
 * selections, and looks up the sublayers of each layout for groups, wires, images and labels.
 */
using System;
using System.Collections.Generic;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;

namespace Sympholight.Wave3D.LayoutLayers
{
    public interface ILayoutLayerManager : IDisposable
    {
        ILayoutLayer DmxRootLayer { get; }

        void SetLockedState(Guid objectId, bool isLocked);

        bool IsLocked(Guid objectId);

        bool IsVisible(Guid objectId);

        bool IsBusLocked(ISystemDevice device);

        /// <summary>
        /// The three FilterSelection overloads take the selection in different forms: as layout
        /// elements, as indices into a layout, or as GUIDs. All three return GUIDs.
        /// </summary>
        Guid[] FilterSelection(IList<LayoutElement> selectedDevices);

        Guid[] FilterSelection(int[] indices, Layout layout);

        Guid[] FilterSelection(Guid[] selectedIds);

        ILayoutLayer GetLayerGroup(LayoutGroup group);

        ILayoutLayer GetLayerLayout(Layout layout);

        ILayoutLayer GetLayerGroups(Layout layout);

        ILayoutLayer GetLayerWires(Layout layout);

        ILayoutLayer GetLayerImages(Layout layout);

        ILayoutLayer GetLayerLabels(Layout layout);

        ILayoutLayerElement GetLayer(Guid id);

        void ClearLayout(Layout[] layouts);
    }
}
