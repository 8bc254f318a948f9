/*
 * Groups the device models of one category for the scene editor and keeps two views of them in
 * step: Devices, the visible list, and SelectedDevices, the current selection. All models are
 * cached by key at construction; a model is shown only once it is marked touched, and an expanded
 * top-level model brings its sub-devices along right after it. Insertions into SelectedDevices are
 * queued on the current dispatcher at input priority, so they run after the calling code finishes,
 * and collapsing a parent is deferred the same way. Channel value changes go to the channel values
 * provider together with the channels chosen by GetSelectedChannelsForOutputType.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using ActiproSoftware.Windows.Extensions;
using Torverex.Base.Collections;
using Torverex.Base.Utilities.Extensions;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Rendering;
using Sympholight.Annotations;
using Sympholight.ContentTab.Scenes.SceneEditorControl.Model;
using ISystemDevice = Torverex.Devices.Contracts.Internal.Configuration.ISystemDevice;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel
{
    internal sealed class DeviceCategory : INotifyPropertyChanged
    {
        private readonly Dictionary<object, DeviceModel> _cache;
        private readonly IChannelValuesProvider _channelValuesProvider;
        private ObservableCollection<DeviceModel> _devices;

        private ObservableRangeCollection<DeviceModel> _selectedDevices;
        private bool _isDaliCategory;
        private ChannelIndicator _selectedChannels;
        private readonly bool _isColored;
        private bool _useColorConversion;

        public DeviceCategory(IEnumerable<DeviceModel> devices, IChannelValuesProvider channelValuesProvider, bool isColored)
        {
            // Reuses an array as it is, and otherwise enumerates the sequence once.
            var deviceArray = (devices as DeviceModel[]) ?? devices.ToArray();
            _channelValuesProvider = channelValuesProvider;

            _cache = new Dictionary<object, DeviceModel>(deviceArray.Length);
            foreach (DeviceModel model in deviceArray)
            {
                model.ParentCategory = this;
                // Add throws on a duplicate Key. Only top-level models, those with no Parent, are
                // watched, for IsExpanded changes.
                _cache.Add(model.Key, model);
                if (model.Parent is null)
                {
                    model.PropertyChanged += ModelOnPropertyChanged;
                }
            }

            _isColored = isColored;
        }

        public ObservableCollection<DeviceModel> Devices
        {
            get => _devices;
            set
            {
                // The given collection is not cleared: every touched top-level model is appended
                // to it, but unlike InitDevicesCollection no sub-devices are added.
                _devices = value;

                foreach (DeviceModel model in _cache.Values)
                {
                    if (model.Parent is null && model.IsTouched)
                    {
                        _devices.Add(model);
                    }
                }

                OnPropertyChanged();
            }
        }

        public ObservableRangeCollection<DeviceModel> SelectedDevices
        {
            get => _selectedDevices;
            set
            {
                _selectedDevices = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// SelectedChannels and UseColorConversion are plain fields with no change notification.
        /// </summary>
        public ChannelIndicator SelectedChannels
        {
            get => _selectedChannels;
            set => _selectedChannels = value;
        }

        public bool IsColored => _isColored;

        public bool IsDaliCategory
        {
            get => _isDaliCategory;
            set
            {
                _isDaliCategory = value;
                OnPropertyChanged();
            }
        }

        public bool UseColorConversion
        {
            get => _useColorConversion;
            set => _useColorConversion = value;
        }

        public void InitDevicesCollection()
        {
            // Collects touched top-level devices in cache order, each followed by its sub-devices
            // if it is expanded, then queues them into SelectedDevices at index 0.
            var devices = new List<DeviceModel>();

            foreach (DeviceModel device in _cache.Values)
            {
                if (device.Parent is null && device.IsTouched)
                {
                    devices.Add(device);

                    if (device.IsExpanded)
                    {
                        devices.AddRange(device.SubDevices);
                    }
                }
            }

            SetDevices(devices, 0);
        }

        public void UsePercentageOnAllDevices(bool usePercentage)
        {
            // Reaches every cached model, including models that have a Parent, not just those
            // shown.
            foreach (DeviceModel model in _cache.Values)
            {
                foreach (ChannelModel channel in model.Channels)
                {
                    channel.UsePercentage = usePercentage;
                }
            }
        }

        public DeviceModel GetFirstAccordion()
        {
            // Returns the first model in the dictionary's enumeration order, or null when the
            // category is empty.
            foreach (DeviceModel model in _cache.Values)
            {
                return model;
            }

            return null;
        }

        public void ClearMemberSelectionState()
        {
            foreach (DeviceModel model in _cache.Values)
            {
                model.ClearMemberSelections();
            }
        }

        public void UpdateDeviceSelection<T>(IList<T> selectedDevices)
        {
            var removed = new List<DeviceModel<T>>();

            // The foreach casts each cached model to DeviceModel<T>, so a model of another
            // definition type throws InvalidCastException. Models whose SetSelected returns false
            // are detached only after the whole pass.
            foreach (DeviceModel<T> wrapper in _cache.Values)
            {
                if (!wrapper.SetSelected(selectedDevices))
                {
                    removed.Add(wrapper);
                }
            }

            foreach (DeviceModel<T> wrapper in removed)
            {
                wrapper.DetachFromDevice();
            }
        }

        public void SetDeviceDisplayState(HashSet<ISystemDevice> devices)
        {
            // Keys that are not ISystemDevice are skipped. A listed device not yet touched becomes
            // touched and is appended with its expanded sub-devices; a listed device already
            // touched is left alone; an unlisted device is set untouched and removed from Devices
            // with its sub-devices.
            foreach (KeyValuePair<object, DeviceModel> kvp in _cache)
            {
                if (!(kvp.Key is ISystemDevice systemDevice))
                {
                    continue;
                }

                DeviceModel childModel = kvp.Value;

                if (devices.Contains(systemDevice))
                {
                    if (!childModel.IsTouched)
                    {
                        childModel.IsTouched = true;

                        Devices.Add(childModel);

                        if (childModel.IsExpanded)
                        {
                            Devices.AddRange(childModel.SubDevices);
                        }
                    }
                }
                else
                {
                    childModel.IsTouched = false;

                    Devices.Remove(childModel);

                    if (childModel.IsExpanded)
                    {
                        foreach (DeviceModel memberModel in childModel.SubDevices)
                        {
                            Devices.Remove(memberModel);
                        }
                    }
                }
            }
        }

        internal List<DeviceModel> SetSelectedDevices(ObservableCollection<Tuple<int, LayoutElement>> elements)
        {
            var devices = new List<DeviceModel>();
            var addedDevices = new List<DeviceModel>();

            // Item1 of each tuple is not used; elements that are not LayoutItem, or whose device
            // is not cached, are skipped.
            foreach (Tuple<int, LayoutElement> tuple in elements)
            {
                if (!(tuple.Item2 is LayoutItem layoutItem))
                {
                    continue;
                }

                if (!_cache.TryGetValue(layoutItem.Device, out DeviceModel m))
                {
                    continue;
                }

                devices.Add(m);

                // A device first seen here is marked touched, appended to Devices and reported in
                // the returned list; an already touched device is only added to the selection.
                if (!m.IsTouched)
                {
                    addedDevices.Add(m);

                    m.IsTouched = true;
                    Devices.Add(m);

                    if (m.IsExpanded)
                    {
                        Devices.AddRange(m.SubDevices);
                    }
                }

                if (m.IsExpanded)
                {
                    devices.AddRange(m.SubDevices);
                }
            }

            // Queues the devices to be appended after the current selection; InsertModels checks
            // that index again when it runs, since SelectedDevices may have changed by then.
            SetDevices(devices, SelectedDevices.Count);
            return addedDevices;
        }

        internal List<ChannelModel> GetSelectedChannelsForOutputType(ChannelType type)
        {
            List<ChannelModel> channels = SelectedChannels?.ChannelModels;
            // In a DALI category an explicit choice of two or more channels wins and is returned
            // regardless of type; otherwise the result is every channel of the given type on each
            // selected device, e.g. three selected devices with one matching channel each give
            // three channels.
            if (_isDaliCategory && channels != null && channels.Count > 1)
            {
                return channels;
            }

            channels = new List<ChannelModel>();
            foreach (DeviceModel model in SelectedDevices)
            {
                ChannelModel[] modelChannels = model.Channels;
                for (int i = 0; i < modelChannels.Length; i++)
                {
                    ChannelModel channel = modelChannels[i];
                    if (channel.Type == type)
                    {
                        channels.Add(channel);
                    }
                }
            }

            return channels;
        }

        internal void SetChannelValue(ChannelModel channel, int value)
        {
            _channelValuesProvider.SetValue(channel, value, GetSelectedChannelsForOutputType(channel.Type));
        }

        internal void SetChannelValue(ChannelModel channel, byte value)
        {
            _channelValuesProvider.SetValue(channel, value, GetSelectedChannelsForOutputType(channel.Type));
        }

        internal void SetChannelValue(ChannelModel channel, byte value, List<ChannelModel> channelModels)
        {
            _channelValuesProvider.SetValue(channel, value, channelModels);
        }

        /// <summary>
        /// Lowers the channel's value by the step (not below 0) on the given channels, or on the
        /// selected channels of its type.
        /// </summary>
        internal void DecreaseChannelValue(ChannelModel channel, int step, List<ChannelModel> channelModels = null)
        {
            // Only an EnhancedValueChannel<byte?> holding a value contributes; anything else
            // counts as 0. E.g. value 10 with step 3 sends 7, and a null value with step 3 sends
            // -3 to the provider.
            int value = ((channel as EnhancedValueChannel<byte?>)?.ValueInternal ?? 0) - step;
            _channelValuesProvider.SetValue(channel, value, channelModels ?? GetSelectedChannelsForOutputType(channel.Type));
        }

        private void ModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is DeviceModel model))
            {
                return;
            }

            // Only IsExpanded changes matter, and in either direction the current selection is
            // cleared first.
            if (e.PropertyName == nameof(DeviceModel.IsExpanded))
            {
                SelectedDevices.Clear();

                if (model.IsExpanded)
                {
                    // Sub-devices go right after the parent in Devices, or at the front if the
                    // parent is not listed because IndexOf then gives -1, and become the new
                    // selection through a queued insert at index 0.
                    int index = Devices.IndexOf(model);
                    Devices.InsertRange(index + 1, model.SubDevices);

                    SetDevices(model.SubDevices, 0);

                    return;
                }

                // Collapsing is deferred to the dispatcher at input priority;
                // ParentCollapsedHandler then removes the sub-devices and selects the parent
                // alone.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new ParentCollapsedCallback(ParentCollapsedHandler), model);
            }
        }

        private void SetDevices(IList<DeviceModel> models, int index)
        {
            // The list is copied to an array so later changes to it do not affect the queued
            // insert; the array and index reach InsertModels when the dispatcher runs the call.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new InsertModelsCallback(InsertModels), models.ToArray(), index);
        }

        private void QueueSetDevices(IList<DeviceModel> models, int index)
        {
            var toBeAdded = new List<DeviceModel>();

            int offset = index;
            for (int i = 0; i < models.Count; i++)
            {
                toBeAdded.Add(models[i]);
                if (toBeAdded.Count != 100)
                {
                    continue;
                }

                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new InsertModelsCallback(InsertModels), toBeAdded.ToArray(), offset);
                toBeAdded.Clear();

                offset += 100;
            }

            if (toBeAdded.Count <= 0)
            {
                return;
            }

            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new InsertModelsCallback(InsertModels), toBeAdded.ToArray(), offset);
        }

        private void ParentCollapsedHandler(DeviceModel parent)
        {
            foreach (DeviceModel device in parent.SubDevices)
            {
                Devices.Remove(device);
            }

            SelectedDevices.Clear();
            SelectedDevices.Add(parent);
        }

        private void InsertModels(DeviceModel[] models, int index)
        {
            // A queued insert whose index is negative or past the end of SelectedDevices is
            // dropped rather than inserted.
            if (index < 0)
            {
                return;
            }

            if (index > SelectedDevices.Count)
            {
                return;
            }

            SelectedDevices.InsertRangeCorrected(index, models);
        }

        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Typed delegates let BeginInvoke pass the page array and index to InsertModels and the
        /// parent to ParentCollapsedHandler.
        /// </summary>
        private delegate void InsertModelsCallback(DeviceModel[] page, int index);

        private delegate void ParentCollapsedCallback(DeviceModel parent);
    }
}
