using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.Contracts.Internal.Configuration;

namespace SympholightCore.DaliSL
{
    /// <summary>
    /// Reports the changes of the show's DALI devices that the designer's DALI observer blocks
    /// offer: devices added to or removed from the DALI manager, and renamed devices.
    /// </summary>
    internal sealed class MonitorManagerDevice : IDisposable
    {
        private readonly ExternalDaliManager _daliManager;
        private readonly ISystemModel _systemModel;
        private List<ISystemDevice> _known;

        public MonitorManagerDevice(ExternalDaliManager daliManager, ISystemModel systemModel)
        {
            _daliManager = daliManager ?? throw new ArgumentNullException(nameof(daliManager));
            _systemModel = systemModel ?? throw new ArgumentNullException(nameof(systemModel));
            _known = _daliManager.DaliDevices.ToList();
            _daliManager.DaliDevices.CollectionChanged += OnDaliDevicesChanged;
            _systemModel.AttributeChanged += OnAttributeChanged;
        }

        public event EventHandler<ListChangedEventArgs<ISystemDevice>> DaliDevicesListChanged;

        public event EventHandler<DaliDeviceStateChangedEventArgs> DaliDeviceStateChanged;

        public void Dispose()
        {
            _daliManager.DaliDevices.CollectionChanged -= OnDaliDevicesChanged;
            _systemModel.AttributeChanged -= OnAttributeChanged;
        }

        private void OnDaliDevicesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The manager changes its list in ranges, told as a reset: the devices that left and
            // came are found against the list as it was; an emptied list is a clear.
            var now = _daliManager.DaliDevices.ToList();
            var removed = _known.Except(now).ToList();
            var added = now.Except(_known).ToList();
            _known = now;
            if (now.Count == 0)
            {
                DaliDevicesListChanged?.Invoke(this, new ListChangedEventArgs<ISystemDevice>(removed, null, ListAction.Clear));
                return;
            }

            if (removed.Count > 0)
                DaliDevicesListChanged?.Invoke(this, new ListChangedEventArgs<ISystemDevice>(removed, null, ListAction.Remove));
            if (added.Count > 0)
                DaliDevicesListChanged?.Invoke(this, new ListChangedEventArgs<ISystemDevice>(null, added, ListAction.Add));
        }

        private void OnAttributeChanged(object sender, AttributeEventArgs e)
        {
            if (e.Attribute.Owner is ISystemDevice device && e.Attribute.Descriptor.Identifier == device.NameAttributeDescriptor.Identifier
                && _daliManager.DaliDevices.Contains(device))
            {
                DaliDeviceStateChanged?.Invoke(this, new DaliDeviceStateChangedEventArgs(device.ID, device.Name));
            }
        }
    }
}
