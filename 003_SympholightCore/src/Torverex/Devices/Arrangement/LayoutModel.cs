using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Fundamentals;
using Torverex.Fundamentals.DependencyInjection;
using Torverex.Scripting.Compatibility;

namespace Torverex.Devices.Arrangement
{
    /// <summary>
    /// The layouts of the show.
    /// </summary>
    [SingletonService(typeof(LayoutModel))]
    public sealed class LayoutModel : IEditableModel
    {
        private readonly ObservableCollection<Layout> layouts = new ObservableCollection<Layout>();
        private bool isDirty;
        private long lastChange;

        public LayoutModel()
        {
            Layouts = new ReadOnlyObservableCollection<Layout>(layouts);
        }

        public event EventHandler IsDirtyChanged;

        /// <summary>
        /// Occurs when groups come or go on any layout of the model, also with their layout.
        /// </summary>
        public event NotifyCollectionChangedEventHandler LayoutGroupsListChanged;

        public ReadOnlyObservableCollection<Layout> Layouts { get; }

        public bool IsDirty
        {
            get => isDirty;
            set
            {
                if (value)
                    LastChange = HighResolutionCounter.Microseconds;

                if (isDirty == value)
                    return;

                isDirty = value;
                IsDirtyChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public long LastChange
        {
            get => lastChange;
            set
            {
                lastChange = value;
                EditableModelCommon.LastChange = Math.Max(EditableModelCommon.LastChange, value);
            }
        }

        public bool ModifiedDuringLoad { get; set; }

        public Layout GetLayout(Guid layoutId)
        {
            return layouts.FirstOrDefault(layout => layout.ID == layoutId);
        }

        public void AddLayout(Layout layout)
        {
            InsertLayout(layouts.Count, layout);
        }

        public void InsertLayout(int index, Layout layout)
        {
            layouts.Insert(index, layout);
            layout.LayoutGroupsListChanged += OnLayoutGroupsListChanged;
            if (layout.Groups.Count > 0)
                LayoutGroupsListChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, layout.Groups.ToList()));

            IsDirty = true;
        }

        public bool RemoveLayout(Layout layout)
        {
            if (!layouts.Remove(layout))
                return false;

            layout.LayoutGroupsListChanged -= OnLayoutGroupsListChanged;
            if (layout.Groups.Count > 0)
                LayoutGroupsListChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, layout.Groups.ToList()));

            layout.OnDeleted();
            IsDirty = true;
            return true;
        }

        /// <summary>
        /// Creates a layout with all its layers visible and unlocked and adds it to the model.
        /// </summary>
        public Layout CreateLayout(Guid layoutId, string name, int dimensions, double gridCellSizeX, double gridCellSizeY, bool useCustomGridCellSize)
        {
            var allLayers = LayoutRootLayers.Venue | LayoutRootLayers.CanvasImages | LayoutRootLayers.CanvasLabels | LayoutRootLayers.Aim | LayoutRootLayers.Effect;
            var layout = new Layout(this, name, layoutId, dimensions, gridCellSizeX, gridCellSizeY, allLayers, 0, useCustomGridCellSize);
            AddLayout(layout);
            return layout;
        }

        /// <summary>
        /// Creates a visible, unlocked group with an automatically sized effect frame and adds it
        /// to <paramref name="layout"/>; a wildcard group gets every element of its class.
        /// </summary>
        public LayoutGroup CreateGroup(Layout layout, string name, Guid groupId, IDeviceFunctionClass functionClass, bool isWildcardGroup)
        {
            var group = new LayoutGroup(layout, name, groupId, functionClass, isWildcardGroup, true, false, true, 0, 0, 0, 0, 0, 0, 0, 0, 0);
            layout.AddGroups(new[] { group }, true);
            return group;
        }

        /// <summary>
        /// Creates a visible, unlocked group with an automatically sized effect frame at the given
        /// position, size and rotation, holding the elements at <paramref name="itemIndices"/>, and
        /// adds it to <paramref name="layout"/> (a wildcard group is not filled up further).
        /// </summary>
        public LayoutGroup CreateGroup(Layout layout, string name, Guid groupId, IDeviceFunctionClass functionClass, bool isWildcardGroup,
            double effectFramePosX, double effectFramePosY, double effectFramePosZ,
            double effectFrameSizeX, double effectFrameSizeY, double effectFrameSizeZ,
            double effectFrameRotX, double effectFrameRotY, double effectFrameRotZ, int[] itemIndices)
        {
            var group = new LayoutGroup(layout, name, groupId, functionClass, isWildcardGroup, true, false, true,
                effectFramePosX, effectFramePosY, effectFramePosZ, effectFrameSizeX, effectFrameSizeY, effectFrameSizeZ,
                effectFrameRotX, effectFrameRotY, effectFrameRotZ);
            group.Add(itemIndices ?? new int[0]);
            layout.AddGroups(new[] { group }, false);
            return group;
        }

        public void Reset()
        {
            var isDirtyChanged = IsDirtyChanged;
            IsDirtyChanged = null;
            Clear();
            isDirty = false;
            IsDirtyChanged = isDirtyChanged;
        }

        public void Clear()
        {
            foreach (var layout in layouts.ToArray())
                RemoveLayout(layout);
        }

        /// <summary>
        /// Called by the layouts when their content changed.
        /// </summary>
        internal void OnLayoutChanged()
        {
            IsDirty = true;
        }

        private void OnLayoutGroupsListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            LayoutGroupsListChanged?.Invoke(sender, e);
        }
    }
}
