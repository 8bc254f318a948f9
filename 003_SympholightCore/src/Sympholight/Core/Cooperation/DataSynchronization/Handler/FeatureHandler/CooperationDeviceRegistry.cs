/*
 * Keeps one ManagedCooperationDevice per device by merging two sources: cooperation devices from
 * configuration and live devices seen on the network. Entries are held in a shared sorted list and
 * in three lookup tables, keyed by live device, by cooperation device and by Guid. Each Add,
 * Remove and Update method keeps the list and the tables in step. The two sides of a device are
 * joined when the cooperation device's HardwareId equals the live device's Identifier, so
 * whichever side arrives first creates the entry and the other attaches to it. Callers pass in
 * lists that collect the entries added, changed or removed by each call, so they can report them
 * afterwards.
 */
using System;
using System.Collections.Generic;
using SympholightCore.Cooperation;
using SympholightCore.Cooperation.Management;
using SympholightCore.Cooperation.Model;

namespace Sympholight.Core.Cooperation.DataSynchronization.Handler.FeatureHandler
{
    internal sealed class CooperationDeviceRegistry
    {
        private readonly InstancesManager _instancesManager;

        /// <summary>
        /// The caller passes this list in and shares it. Every insert except AddOwnInstance
        /// re-sorts it with the entry type's default ordering, and removals keep the existing
        /// order.
        /// </summary>
        private readonly List<ManagedCooperationDevice> _devices;

        private readonly
                Dictionary<SympholightCore.Cooperation.LiveENet2InterfaceSympholight,
                        ManagedCooperationDevice> _devicesByLiveDevice;

        private readonly
                Dictionary<CooperationDevice,
                        ManagedCooperationDevice> _devicesByCooperationDevice;

        /// <summary>
        /// This table is created and owned here, unlike the other tables. Its keys are cooperation
        /// hardware ids, live device Identifiers, the own InstanceUid and address Uids.
        /// AddCooperationDevice never keys a device with an empty HardwareId here.
        /// </summary>
        private readonly Dictionary<Guid, ManagedCooperationDevice> _devicesById =
                new Dictionary<Guid,
                        ManagedCooperationDevice>();

        private readonly CooperationManager _cooperationManager;

        public CooperationDeviceRegistry(InstancesManager instancesManager,
                   List<ManagedCooperationDevice> devices,
                   Dictionary<SympholightCore.Cooperation.LiveENet2InterfaceSympholight,
                           ManagedCooperationDevice> devicesByLiveDevice,
                   Dictionary<CooperationDevice,
                           ManagedCooperationDevice> devicesByCooperationDevice,
                   CooperationManager cooperationManager)
        {
            _instancesManager = instancesManager;
            _devices = devices;
            _devicesByLiveDevice = devicesByLiveDevice;
            _devicesByCooperationDevice = devicesByCooperationDevice;
            _cooperationManager = cooperationManager;
        }

        public bool AddCooperationDevice(
                CooperationDevice cooperationDevice,
                List<ManagedCooperationDevice>
                        addedDevices,
                List<ManagedCooperationDevice> changedDevices)
        {
            // An empty HardwareId means the device is not tied to hardware. Such a device is
            // matched only through the cooperation-device table, never through the Guid table.
            Guid hardwareId = cooperationDevice.HardwareId;
            ManagedCooperationDevice managedDevice;


            if (hardwareId != Guid.Empty)
            {
                // An entry under this id may already exist from AddLiveDevice, because the same
                // table stores live Identifiers. The cooperation side is attached only if the
                // entry has none, so a second cooperation device with the same id leaves the entry
                // unchanged but is still reported below.
                if (_devicesById.TryGetValue(hardwareId, out managedDevice))
                {
                    if (managedDevice.CooperationDevice == null)
                    {
                        managedDevice.CooperationDevice = cooperationDevice;
                        // Pass the cooperation device to a live device that is already attached,
                        // so both sides agree.
                        managedDevice.LiveDevice?.AssignCooperationDevice(cooperationDevice);
                        _devicesByCooperationDevice.Add(cooperationDevice, managedDevice);
                    }
                }
                else
                {
                    managedDevice = new ManagedCooperationDevice(
                            _instancesManager, cooperationDevice);
                    _devicesById.Add(hardwareId, managedDevice);
                    _devices.Add(managedDevice);
                    _devices.Sort();
                    _devicesByCooperationDevice.Add(cooperationDevice, managedDevice);
                }
            }
            else
            {
                managedDevice = FindManagedDevice(cooperationDevice);
                if (managedDevice == null)
                {
                    managedDevice = new ManagedCooperationDevice(
                            _instancesManager, cooperationDevice);
                    _devices.Add(managedDevice);
                    _devices.Sort();
                    _devicesByCooperationDevice.Add(cooperationDevice, managedDevice);
                }
            }


            // An entry without a live side is reported as added, and one that already has a live
            // side as changed. For example, a live device with Identifier G is added first, then a
            // cooperation device with HardwareId G arrives: the entry found under G gains its
            // cooperation side and goes to changedDevices. This method always returns true.
            if (managedDevice.LiveDevice == null)
            {
                addedDevices.Add(managedDevice);
            }
            else
            {
                changedDevices.Add(managedDevice);
            }

            return true;
        }

        public bool AddLiveDevice(
                SympholightCore.Cooperation.LiveENet2InterfaceSympholight
                        liveDevice,
                List<ManagedCooperationDevice>
                        addedDevices,
                List<ManagedCooperationDevice> changedDevices)
        {
            // Look up by Identifier, the same key AddCooperationDevice uses for hardware ids. A
            // live device whose cooperation counterpart arrived first therefore joins that entry
            // instead of creating a second one.
            if (!_devicesById.TryGetValue(liveDevice.Identifier,
                        out ManagedCooperationDevice managedDevice))
            {
                managedDevice =
                        new ManagedCooperationDevice(
                                _instancesManager, liveDevice);
                _devices.Add(managedDevice);
                _devices.Sort();
                _devicesByLiveDevice.Add(liveDevice, managedDevice);
                _devicesById.Add(liveDevice.Identifier, managedDevice);
                addedDevices.Add(managedDevice);
            }
            else
            {
                // The incoming live device replaces any previous one, and an existing cooperation
                // side is pushed to it through AssignCooperationDevice.
                managedDevice.LiveDevice = liveDevice;
                if (managedDevice.CooperationDevice != null)
                {
                    managedDevice.LiveDevice.
                            AssignCooperationDevice(managedDevice.
                                    CooperationDevice);
                }

                changedDevices.Add(managedDevice);
            }

            return true;
        }

        public void
                AddOwnInstance(Torverex.Contracts.Internal.ISympholightConfigurationInternal
                        configuration)
        {
            // Registers this instance's own entry: it is stored in the manager, indexed under
            // InstanceUid and appended to the list without sorting. A second call throws from
            // Dictionary.Add, because the key already exists.
            var managedDevice = new ManagedCooperationDevice(_instancesManager, configuration);
            _devices.Add(managedDevice);
            _cooperationManager.ManagedCooperationDevice = managedDevice;
            _devicesById.Add(_cooperationManager.InstanceUid, managedDevice);
        }

        public bool RemoveCooperationDevice(
                CooperationDevice cooperationDevice,
                List<ManagedCooperationDevice>
                        removedDevices,
                List<ManagedCooperationDevice> changedDevices)
        {
            // An unknown cooperation device returns false and leaves every collection unchanged.
            ManagedCooperationDevice managedDevice = FindManagedDevice(cooperationDevice);
            if (managedDevice == null)
            {
                return false;
            }

            _devicesByCooperationDevice.Remove(cooperationDevice);
            // The entry survives while something still backs it, either a live device or this
            // instance's own entry. It is reported as changed and loses only its cooperation side,
            // and the live device is told to drop its copy.
            if (managedDevice.LiveDevice != null || managedDevice.IsSelf)
            {
                changedDevices.Add(managedDevice);
                managedDevice.CooperationDevice = null;
                managedDevice.LiveDevice?.RemoveCooperationDevice();
            }
            else
            {
                // Otherwise the entry leaves every table. The id key is removed only for a
                // non-empty HardwareId, because only those were indexed by AddCooperationDevice.
                Guid hardwareId = cooperationDevice.HardwareId;
                if (hardwareId != Guid.Empty)
                {
                    _devicesById.Remove(hardwareId);
                }

                _devices.Remove(managedDevice);
                removedDevices.Add(managedDevice);
            }

            return true;
        }

        public bool RemoveLiveDevice(
                SympholightCore.Cooperation.LiveENet2InterfaceSympholight
                        liveDevice,
                List<ManagedCooperationDevice>
                        removedDevices,
                List<ManagedCooperationDevice> changedDevices)
        {
            // The live device is detached and disconnected even when no entry is registered for
            // it. The return value only says whether an entry was found under its Identifier.
            if (liveDevice != null)
            {
                liveDevice.RemoveCooperationDevice();
                liveDevice.DisconnectInterfaces();

                if (_devicesById.TryGetValue(liveDevice.Identifier,
                            out ManagedCooperationDevice managedDevice))
                {
                    managedDevice.LiveDevice = null;
                    _devicesByLiveDevice.Remove(liveDevice);

                    // With no cooperation side left, nothing backs the entry and it is removed
                    // completely. Otherwise it stays as a configuration-only entry and is reported
                    // as changed.
                    if (managedDevice.CooperationDevice == null)
                    {
                        _devices.Remove(managedDevice);
                        _devicesById.Remove(liveDevice.Identifier);
                        removedDevices.Add(managedDevice);
                    }
                    else
                    {
                        changedDevices.Add(managedDevice);
                    }

                    return true;
                }
            }

            return false;
        }

        public bool RemoveAddress(CooperationDeviceAddress address)
        {
            // Only the Guid lookup key is dropped; the entry stays in the list and the other
            // tables. Returns false for a null, empty or default address and for a Uid that was
            // not registered.
            return address != null && !address.IsEmptyOrDefault() && _devicesById.Remove(address.Uid);
        }

        public bool UpdateAddress(CooperationDeviceAddress address,
                      List<ManagedCooperationDevice> addedDevices,
                      List<ManagedCooperationDevice> removedDevices,
                      List<ManagedCooperationDevice> changedDevices)
        {
            // Moves the address's cooperation device onto the entry registered under address.Uid.
            // Returns false, changing nothing, for a null address or when the cooperation device
            // has no entry yet.
            if (address == null)
            {
                return false;
            }

            CooperationDevice cooperationDevice = address.CooperationDevice;

            _devicesByCooperationDevice.TryGetValue(cooperationDevice,
                    out ManagedCooperationDevice
                            currentDevice);

            ManagedCooperationDevice addressedDevice = null;

            // An empty or default address leaves addressedDevice null, which is handled like an
            // address that matches no entry.
            if (!address.IsEmptyOrDefault())
            {
                _devicesById.TryGetValue(address.Uid,
                        out addressedDevice);
            }

            if (currentDevice != null)
            {
                // No entry exists at the target. The current entry keeps its cooperation side but
                // gives up its live device, and with a real address it becomes reachable under the
                // new Uid. The freed live device becomes its own live-only entry, reported as
                // added. Example: entry E holds cooperation device C and live device L; updating C
                // to the unknown Uid U leaves E with C under U and adds a new entry for L.
                if (addressedDevice == null)
                {
                    SympholightCore.Cooperation.LiveENet2InterfaceSympholight
                            previousLiveDevice = currentDevice.LiveDevice;

                    currentDevice.LiveDevice = null;

                    if (!address.IsEmptyOrDefault())
                    {
                        _devicesById.Add(address.Uid, currentDevice);
                        changedDevices.Add(currentDevice);
                    }

                    if (previousLiveDevice != null)
                    {
                        var liveOnlyDevice =
                                new ManagedCooperationDevice(
                                        _instancesManager, previousLiveDevice);
                        _devices.Add(liveOnlyDevice);
                        _devices.Sort();
                        _devicesByLiveDevice.Add(previousLiveDevice, liveOnlyDevice);
                        _devicesById.Add(previousLiveDevice.Identifier, liveOnlyDevice);
                        addedDevices.Add(liveOnlyDevice);
                    }
                }
                else
                {
                    // The target exists, so the current entry hands over its cooperation side.
                    // Without a live device the current entry is dropped from the list. With one,
                    // it keeps the live side, is reported as changed and is indexed under the live
                    // Identifier.
                    if (currentDevice.LiveDevice == null)
                    {
                        _devices.Remove(currentDevice);
                        removedDevices.Add(currentDevice);
                    }
                    else
                    {
                        currentDevice.CooperationDevice = null;
                        currentDevice.LiveDevice.RemoveCooperationDevice();
                        changedDevices.Add(currentDevice);

                        SympholightCore.Cooperation.LiveENet2InterfaceSympholight
                                liveDevice = currentDevice.LiveDevice;

                        if (liveDevice != null)
                        {
                            _devicesById.Add(liveDevice.Identifier, currentDevice);
                        }
                    }

                    // The cooperation device is re-keyed. It joins the addressed entry if that
                    // entry has no cooperation side yet; otherwise it gets a new entry of its own,
                    // reported as added.
                    _devicesByCooperationDevice.Remove(cooperationDevice);
                    if (addressedDevice.CooperationDevice == null)
                    {
                        addressedDevice.CooperationDevice = cooperationDevice;
                        _devicesByCooperationDevice.Add(cooperationDevice, addressedDevice);
                        addressedDevice.LiveDevice?.AssignCooperationDevice(cooperationDevice);
                        changedDevices.Add(addressedDevice);
                    }
                    else
                    {
                        var newDevice =
                                new ManagedCooperationDevice(
                                        _instancesManager, cooperationDevice);
                        _devices.Add(newDevice);
                        _devices.Sort();
                        _devicesByCooperationDevice.Add(cooperationDevice, newDevice);
                        addedDevices.Add(newDevice);
                    }
                }

                return true;
            }

            return false;
        }

        public bool AssignHardwareId(
                ManagedCooperationDevice
                        managedDevice,
                CooperationDevice cooperationDevice)
        {
            SympholightCore.Cooperation.LiveENet2InterfaceSympholight
                    liveDevice = managedDevice.LiveDevice;
            if (liveDevice == null)
            {
                return false;
            }

            // Copying the live Identifier into HardwareId lets a later AddCooperationDevice call
            // for this cooperation device find the live entry in the Guid table. Returns false
            // when the entry has no live device.
            cooperationDevice.HardwareId = liveDevice.Identifier;
            return true;
        }

        public bool ConvertShowElement(
                ManagedCooperationDevice
                        managedDevice)
        {
            // Turns a show element into a plain system device. Clearing HardwareId unlinks it from
            // hardware matching; it then gets a fixed name and is handed to the instances manager
            // as a one-element batch. This assumes the entry has a cooperation device, and returns
            // false when the entry is not a show element.
            if (managedDevice.IsShowElement)
            {
                CooperationDevice cooperationDevice = managedDevice.CooperationDevice;
                cooperationDevice.HardwareId = Guid.Empty;
                cooperationDevice.Name =
                        "New Element: ";
                managedDevice.IsShowElement = false;


                _instancesManager.AddSystemDevices(new[] { cooperationDevice });


                return true;
            }

            return false;
        }

        private ManagedCooperationDevice
                FindManagedDevice(CooperationDevice cooperationDevice)
        {
            // TryGetValue leaves the out value null when the device is not registered, so callers
            // test the result for null.
            _devicesByCooperationDevice.TryGetValue(cooperationDevice,
                    out ManagedCooperationDevice managedDevice);


            return
                    managedDevice;
        }
    }
}
