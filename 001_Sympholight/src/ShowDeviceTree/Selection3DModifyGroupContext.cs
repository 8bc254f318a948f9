using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Devices.Arrangement;
using Sympholight.Interfaces.Wave3D.Config;
using Sympholight.Interfaces.Wave3D.Tools;
using Sympholight.Wave3D.Tools;

namespace Sympholight.ShowDeviceTree
{
    /// <summary>
    /// 3D selection context of the show tree's group edit mode: while it is installed, clicking a
    /// fixture of the group's layout adds it to or removes it from the group's members. The
    /// changes are collected here and applied by the show model editor when the mode is left.
    /// </summary>
    internal sealed class Selection3DModifyGroupContext : ISelection3DContext, IDisposable
    {
        private readonly IWaveCanvasConfiguration configuration;
        private readonly HashSet<int> members;

        public Selection3DModifyGroupContext(LayoutGroup group, IWaveCanvasConfiguration configuration)
        {
            Group = group;
            this.configuration = configuration;
            members = new HashSet<int>(group.Items);
        }

        public LayoutGroup Group { get; }

        /// <summary>
        /// The element indices of the layout that are members of the group after the edit.
        /// </summary>
        public IReadOnlyCollection<int> Members => members;

        public bool ForceDrag => false;

        public bool SelectionAllowed => true;

        /// <summary>
        /// Drops the collected changes; the members are the group's items again.
        /// </summary>
        public void Clear()
        {
            members.Clear();
            members.UnionWith(Group.Items);
        }

        public void Dispose()
        {
        }

        public void OnSelected(object sender, EntitySelectionEventArgs args)
        {
            // Only fixtures of the group's own layout can become members.
            if ((object)args.Entity == null)
                return;
            // The scene keeps one entity per layout element id.
            var elementId = configuration.Core.Scene.EntitiesLookupDictionary.FirstOrDefault(pair => ReferenceEquals(pair.Value, args.Entity)).Key;
            if (!Group.Layout.DeviceToIndex.TryGetValue(elementId, out var index) || !(Group.Layout.Elements[index] is LayoutItem))
                return;
            if (!members.Remove(index))
                members.Add(index);
        }

        public void OnMouseEnter(object sender, EntitySelectionEventArgs args)
        {
        }

        public void OnMouseLeave(object sender, EntitySelectionEventArgs args)
        {
        }

        public void OnDragStart(object sender, EntitySelectionEventArgs args)
        {
        }

        public void OnDraging(object sender, EntitySelectionEventArgs args)
        {
        }

        public void OnDragFinish(object sender, EntitySelectionEventArgs args)
        {
        }

        public void OnDragCancel(object sender, EntitySelectionEventArgs args)
        {
        }

        public void OnAreaSelectionStart(object sender, AreaSelectionEventArgs args)
        {
        }

        public void OnAreaSelectionChanged(object sender, AreaSelectionEventArgs args)
        {
        }

        public void OnAreaSelectionFinish(object sender, AreaSelectionEventArgs args)
        {
        }

        public void OnAreaSelectionCancel(object sender, AreaSelectionEventArgs args)
        {
        }
    }
}
