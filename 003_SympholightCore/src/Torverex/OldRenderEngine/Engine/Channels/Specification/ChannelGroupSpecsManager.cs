// Stand-in for the product's renderer (Torverex.OldRenderEngine): keeps one channel group per
// layout group of the layout model and reports when groups come, go or change their elements;
// rendering into the channels is not rebuilt here.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;

namespace Torverex.OldRenderEngine.Engine.Channels.Specification
{
    /// <summary>
    /// The channel groups of the show, following the groups of the layout model.
    /// </summary>
    public sealed class ChannelGroupSpecsManager : IDisposable
    {
        private readonly LayoutModel _layoutModel;
        private readonly Dictionary<LayoutGroup, ChannelGroupSpec> _groups = new Dictionary<LayoutGroup, ChannelGroupSpec>();

        public ChannelGroupSpecsManager(LayoutModel layoutModel)
        {
            _layoutModel = layoutModel;
            foreach (var group in layoutModel.Layouts.SelectMany(l => l.Groups))
            {
                Add(group, false);
            }
            _layoutModel.LayoutGroupsListChanged += OnLayoutGroupsListChanged;
        }

        public event EventHandler<ChannelGroupEventArgs> GroupCreated;

        public event EventHandler<ChannelGroupEventArgs> GroupDeleted;

        public event EventHandler<ChannelGroupEventArgs> GroupChannelsChanged;

        public ReadOnlyCollection<ChannelGroupSpec> Groups
        {
            get { lock (_groups) { return _groups.Values.ToList().AsReadOnly(); } }
        }

        public void Dispose()
        {
            _layoutModel.LayoutGroupsListChanged -= OnLayoutGroupsListChanged;
            lock (_groups)
            {
                foreach (var group in _groups.Keys)
                {
                    group.GroupItemsListChanged -= OnGroupItemsListChanged;
                }
                _groups.Clear();
            }
        }

        private void OnLayoutGroupsListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var group in (e.OldItems ?? new LayoutGroup[0]).OfType<LayoutGroup>())
            {
                ChannelGroupSpec spec;
                lock (_groups)
                {
                    if (!_groups.TryGetValue(group, out spec))
                    {
                        continue;
                    }
                    _groups.Remove(group);
                }
                group.GroupItemsListChanged -= OnGroupItemsListChanged;
                GroupDeleted?.Invoke(this, new ChannelGroupEventArgs(spec));
            }
            foreach (var group in (e.NewItems ?? new LayoutGroup[0]).OfType<LayoutGroup>())
            {
                Add(group, true);
            }
        }

        private void Add(LayoutGroup group, bool notify)
        {
            var spec = new ChannelGroupSpec(group.ID, group.Name, group.FunctionClass, FunctionsOf(group));
            lock (_groups)
            {
                if (_groups.ContainsKey(group))
                {
                    return;
                }
                _groups.Add(group, spec);
            }
            group.GroupItemsListChanged += OnGroupItemsListChanged;
            if (notify)
            {
                GroupCreated?.Invoke(this, new ChannelGroupEventArgs(spec));
            }
        }

        private void OnGroupItemsListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var group = (LayoutGroup)sender;
            ChannelGroupSpec spec;
            lock (_groups)
            {
                if (!_groups.TryGetValue(group, out spec))
                {
                    return;
                }
            }
            spec.Name = group.Name;
            spec.Items = FunctionsOf(group);
            GroupChannelsChanged?.Invoke(this, new ChannelGroupEventArgs(spec));
        }

        private static IReadOnlyList<IDeviceFunction> FunctionsOf(LayoutGroup group)
        {
            var functions = new List<IDeviceFunction>();
            group.Layout?.GetFunctionsForItems(group.Items, group.FunctionClass, functions);
            return functions;
        }
    }
}
