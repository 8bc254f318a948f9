/*
 * Rebuilds or updates an in-memory system model from a saved version-4 persistent model. It loads
 * devices first, then bus connections, each with their attributes, bus interfaces, functions and
 * roles. The entry points check the model type and version, then pass each saved entry to a
 * private loader. That loader looks up the matching type, reuses the element with the same ID or
 * creates it, and copies attribute values by name. The Load paths wrap the work in
 * BeginUpdate/EndUpdate and name devices, while the Try paths used by the PersistentModel overload
 * skip both. A per-instance flag records whether a loaded bus already existed, so
 * UpdateFromPersistentModel can warn afterwards.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Data;
using Torverex.Base.Persistence;
using Torverex.Devices.Configuration;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.ShowManagement.Persistence.SystemModel;

namespace SympholightCore.Topology
{
    /// <summary>Reads the system model from persistent.</summary>
    public sealed class PersistentModelReader : IPersistentModelReader
    {
        public static int PersistentModelVersion;

        /// <summary>
        /// Set only by LoadBusConnectionFromPersistentModel when a saved bus ID matches a bus
        /// already in the model, and reset and read only by
        /// UpdateFromPersistentModel(IPersistentModel). The other entry points never reset it, so
        /// calling them directly leaves any earlier true value in place.
        /// </summary>
        private bool _hasUpdatedBusConnections;
        private readonly ISystemModel _model;
        /// <summary>
        /// Bus types by name, filled once in the constructor from the model's BusTypes. When two
        /// types share a name, the indexer keeps the last one. FindBusType reads only this
        /// snapshot.
        /// </summary>
        private readonly Dictionary<string, BusType> _busTypes = new Dictionary<string, BusType>();

        public PersistentModelReader(ISystemModel model)
        {
            _model = model;

            foreach (var busType in model.BusTypes)
            {
                _busTypes[busType.Name] = busType;
            }
        }

        /// <summary>
        /// Device type names that may be missing from the model's device types. A saved device of
        /// such a type is skipped and counts as success, so nothing is created for it and loading
        /// goes on.
        /// </summary>
        private static readonly string[] knownEmptyDevices = new[]
                                                               {
                                                                   A.EHC.H(140325),
                                                                   A.EHC.H(140344)
                                                               };

        /// <summary>
        /// Attribute names that may be absent on the target element without failing the load; their
        /// saved values are dropped rather than parsed.
        /// </summary>
        private static readonly string[] knownNonImplementedAttributes = new[]
                                                                               {
                                                                                   A.EHC.H(140363),
                                                                                   A.EHC.H(140410),
                                                                                   A.EHC.H(140429),
                                                                                   A.EHC.H(140466)
                                                                               };

        /// <summary>
        /// The editable and persistent types paired with this reader: SystemModel in memory and
        /// PersistentSystemModel as the saved form.
        /// </summary>
        public Type GetEditableModelType()
        {
            return typeof(SystemModel);
        }

        public Type GetPersistentModelType()
        {
            return typeof(PersistentSystemModel);
        }

        public int GetPersistentModelVersion()
        {
            // The same number that LoadFromPersistentModel and both UpdateFromPersistentModel
            // overloads require of the persistent model's Version.
            return 4;
        }

        /// <summary>Intializes the model from a persistent model on top of the current data.</summary>
        public bool LoadFromPersistentModel(IPersistentModel persistentModel)
        {
            // Any other persistent type or version is rejected before BeginUpdate, so no EndUpdate
            // is owed on this path.
            if (!(persistentModel is PersistentSystemModel) || (persistentModel.Version != 4))
            {
                return false;
            }

            // Every return after this point calls EndUpdate first, keeping the update bracket
            // balanced with this single BeginUpdate.
            _model.BeginUpdate(UpdateCallerType.ShowFile);

            var OldModel = (PersistentSystemModel)persistentModel;

            // BussesLocked is copied before any device or bus is read, so it changes even when a
            // later entry fails.
            _model.BussesLocked = OldModel.BussesLocked;

            // Devices are loaded before bus connections because role connections look their
            // devices up by ID in the model, so a connection to a device not yet loaded would
            // fail. A null list is treated as empty.
            if (OldModel.Devices != null)
            {
                foreach (PersistentSystemModelDevice persistentDevice in OldModel.Devices)
                {
                    // The first device that fails ends the whole load, and devices already created
                    // or changed stay in the model.
                    if (!LoadDeviceFromPersistentModel(persistentDevice))
                    {
                        _model.EndUpdate(UpdateCallerType.ShowFile);
                        return false;
                    }
                }
            }

            if (OldModel.BusConnections != null)
            {
                foreach (PersistentSystemModelBusConnection persistentBusConnection in OldModel.BusConnections)
                {
                    if (!LoadBusConnectionFromPersistentModel(persistentBusConnection))
                    {
                        _model.EndUpdate(UpdateCallerType.ShowFile);
                        return false;
                    }
                }
            }

            _model.EndUpdate(UpdateCallerType.ShowFile);

            return true;
        }

        /// <summary>Updates the model from a persistent model on top of the current data.</summary>
        public bool UpdateFromPersistentModel(IPersistentModel persistentModel)
        {
            // Cleared here so the warning below reflects only this load.
            _hasUpdatedBusConnections = false;
            bool isLoaded = LoadFromPersistentModel(persistentModel);
            // The warning is logged whether or not the load succeeded, as long as at least one
            // existing bus was reached before any failure.
            if (_hasUpdatedBusConnections)
            {
                ShowFileManager.NotifyLog.WarnFormat(A.EHC.H(139039));
            }
            return isLoaded;
        }

        /// <summary>Loads devices and only devices from the specified persistent model into the existing model loaded in memory.</summary>
        public bool LoadDevicesFromPersistentModel(List<PersistentSystemModelDevice> persistentDevices)
        {
            // The && short-circuits, so after the first failure the remaining devices are never
            // passed to the loader and the method returns false. An empty list returns true after
            // running only the update bracket.
            var result = true;

            _model.BeginUpdate(UpdateCallerType.ShowFile);

            foreach(PersistentSystemModelDevice persistentDevice in persistentDevices)
            {
                result = result && LoadDeviceFromPersistentModel(persistentDevice);
            }

            _model.EndUpdate(UpdateCallerType.ShowFile);

            return result;
        }

        /// <summary>Loads busses and only busses from the specified persistent model into the existing model loaded in memory.</summary>
        public bool LoadBussesFromPersistenModel(List<PersistentSystemModelBusConnection> persistentBusses)
        {
            var result = true;
            _model.BeginUpdate(UpdateCallerType.ShowFile); 
            
            foreach (PersistentSystemModelBusConnection persistentBusConnection in persistentBusses)
            {
                // As with devices, a failed bus keeps later entries from loading through the
                // short-circuit. Names are registered and the flag is set just as in
                // LoadFromPersistentModel.
                result = result && LoadBusConnectionFromPersistentModel(persistentBusConnection);
            }

            _model.EndUpdate(UpdateCallerType.ShowFile);
            return result;
        }

        /// <summary>Updates the model from a persistent model on top of the current data.</summary>
        public bool UpdateFromPersistentModel(PersistentModel persistentModel)
        {
            // This overload uses the Try loaders. They do not name devices and do not set
            // _hasUpdatedBusConnections. It makes no BeginUpdate or EndUpdate
            // call of its own.
            if (!(persistentModel is PersistentSystemModel) || (persistentModel.Version != 4))
            {
                return false;
            }

            var oldModel = (PersistentSystemModel)persistentModel;

            // Same checks and order as LoadFromPersistentModel: BussesLocked first, then devices,
            // then bus connections, returning false at the first failing entry.
            _model.BussesLocked = oldModel.BussesLocked;

            if (oldModel.Devices != null)
            {
                foreach (PersistentSystemModelDevice persistentDevice in oldModel.Devices)
                {
                    if (!TryLoadDeviceFromPersistentModel(persistentDevice))
                    {
                        return false;
                    }
                }
            }

            if (oldModel.BusConnections != null)
            {
                foreach (PersistentSystemModelBusConnection persistentBusConnection in oldModel.BusConnections)
                {
                    if (!TryLoadBusConnectionFromPersistentModel(persistentBusConnection))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Creates a system device based upon the "device" persistent (past) object.
        /// </summary>
        /// <param name="device">The past "device" object</param>
        /// <returns>Whether this succeeded or not</returns>
        private bool LoadDeviceFromPersistentModel(PersistentSystemModelDevice device)
        {
            // A saved device needs a type, a manufacturer and a non-empty ID to be matched to a
            // device type and to an existing device. The null check on device comes first so the
            // later property reads do not dereference null.
            if ((device == null) || (device.Type == null) || (device.Manufacturer == null) || device.ID.Equals(Guid.Empty))
            {
                ShowFileManager.Log.Error(A.EHC.H(139202));
                return false; 
            }

            ISystemDeviceType type = _model.FindDeviceType(device.Manufacturer, device.Type);
            // When the manufacturer/type pair is unknown, a type listed in knownEmptyDevices is
            // skipped as success; any other type is logged with its manufacturer and type and
            // fails.
            if (type == null)
            {
                foreach (var t in knownEmptyDevices)
                {
                    if (t == device.Type)
                    {
                        return true;
                    }
                }
                ShowFileManager.Log.ErrorFormat(A.EHC.H(139093), device.Manufacturer, device.Type);
                return false;
            }
            // Now, either create a new device or reuse an existing
            ISystemDevice dev = _model.GetDevice(device.ID) ?? _model.Create(type, device.ID);
            // Attributes are applied before bus interfaces. A device whose ID is already in the
            // model is updated in place, so reloading the same file overwrites its values rather
            // than adding a second device.
            if (!LoadAttributesFromPersistentModel(device.Attributes, dev))
            {
                return false;
            }

            if (!LoadBusInterfacesFromPersistentModel(device.BusInterfaces, dev))
            {
                return false;
            }

            // An unnamed device gets a name suggested from its type's display name plus a fixed
            // suffix. A device that already has a name has it registered with the type's name
            // component without a uniqueness check. When the type has no name component, the ?.
            // calls do nothing and an unnamed device is given a null name.
            UniqueNameComponent nameComponent = _model.FindUniqueNameComponent(type);
            if (string.IsNullOrEmpty(dev.Name))
            {
                dev.Name = nameComponent?.SuggestName(dev.Type.DisplayName + A.EHC.H(139086), false);
            }
            else
            {
                nameComponent?.RegisterNameWithoutCheck(dev.Name);
            }

            return true;
        }

        private static bool LoadBusInterfacesFromPersistentModel(List<PersistentSystemModelBusInterface> persistent, ISystemDevice dev)
        {
            // A null device is a failure, while a null interface list means nothing to load and
            // succeeds; the other child loaders follow the same rule.
            if (dev == null)
            {
                return false;
            }
            if (persistent == null)
            {
                return true;
            }
            foreach (var persistentInterface in persistent)
            {
                // Each saved interface is matched by name to one the device already has. This
                // loader never creates interfaces, so an unknown name fails the whole device.
                if (persistentInterface.Name == null)
                {
                    ShowFileManager.Log.Error(A.EHC.H(139368));
                    return false;
                }
                BusInterface busInterface = dev.FindBusInterface(persistentInterface.Name);
                if (busInterface == null)
                {
                    ShowFileManager.Log.ErrorFormat(A.EHC.H(139281), persistentInterface.Name);
                    return false;
                }
                if (!LoadAttributesFromPersistentModel(persistentInterface.Attributes, busInterface))
                {
                    return false;
                }
                // Functions are loaded after the interface's own attributes, using the same name
                // matching one level down.
                if (!LoadFunctionsFromPersistentModel(persistentInterface.Functions, busInterface))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool LoadFunctionsFromPersistentModel(List<PersistentSystemModelBusInterfaceFunction> persistent,
                                                             BusInterface busInterface)
        {
            if (busInterface == null)
            {
                return false;
            }
            if (persistent == null)
            {
                return true;
            }
            foreach (var persistentInterface in persistent)
            {
                if (persistentInterface.Name == null)
                {
                    ShowFileManager.Log.Error(A.EHC.H(139510));
                    return false;
                }
                // Saved functions must already exist on the interface; each is looked up by name
                // and only its attribute values are copied.
                DeviceFunction function = busInterface.FindFunction(persistentInterface.Name);
                if (function == null)
                {
                    ShowFileManager.Log.ErrorFormat(A.EHC.H(139421), persistentInterface.Name);
                    return false;
                }
                if (!LoadAttributesFromPersistentModel(persistentInterface.Attributes, function))
                {
                    return false;
                }
            }
            return true;
        }

        private bool LoadBusConnectionFromPersistentModel(PersistentSystemModelBusConnection persistent)  
        {
            // Same validation as for devices, without a manufacturer: a bus needs a type name and
            // a non-empty ID. Rejecting a null Type here also keeps FindBusType from passing a
            // null key to Dictionary.TryGetValue, which throws on null.
            if ((persistent == null) || (persistent.Type == null) || persistent.ID.Equals(Guid.Empty))
            {
            	ShowFileManager.Log.Error(A.EHC.H(139624));
                return false;
            }

            // Bus types come from the snapshot built in the constructor, not from a fresh query of
            // the model.
            BusType busType = FindBusType(persistent.Type);
            if (busType == null)
            {
            	ShowFileManager.Log.ErrorFormat(A.EHC.H(139553), persistent.Type);
                return false;
            }

            // An existing bus with the same ID is reused and flagged through
            // _hasUpdatedBusConnections, which drives the warning in UpdateFromPersistentModel;
            // otherwise a new bus is created with that ID.
            Bus bus = _model.GetBus(persistent.ID);
            if (bus == null)
            {
                bus = _model.Create(busType, persistent.ID, -1, null);
            }
            else
            {
                _hasUpdatedBusConnections = true;
            }
            if (!LoadAttributesFromPersistentModel(persistent.Attributes, bus))
            {
                return false;
            }

            // Roles are loaded after attributes, and their connections point at devices, which is
            // why devices must be loaded first.
            if (!LoadBusRolesFromPersistentModel(persistent.BusRoles, bus))
            {
                return false;
            }

            // The bus name is registered as it stands after attributes were applied. No name is
            // suggested for buses, and nothing happens when the type has no name component.
            _model.FindUniqueNameComponent(bus.Type)?.RegisterNameWithoutCheck(bus.Name);
            return true;
        }

        private bool LoadBusRolesFromPersistentModel(List<PersistentSystemModelBusRole> persistent, Bus bus)
        {
            if (bus == null)
            {
                return false;
            }
            if (persistent == null)
            {
                return true;
            }
            foreach (var persistentRole in persistent)
            {
                if (persistentRole.Name == null)
                {
                    ShowFileManager.Log.Error(A.EHC.H(139870));
                    return false;
                }
                // Roles, like interfaces, must already exist on the bus and are matched by name.
                BusRole busRole = bus.FindRole(persistentRole.Name);
                if (busRole == null)
                {
                    ShowFileManager.Log.Error(A.EHC.H(139833)+persistentRole.Name);
                    return false;
                }
                // A failure in any connection of this role is logged again with the bus name and
                // ID, and the remaining roles are not loaded.
                if (!LoadBusRoleConnectionsFromPersistentModel(persistentRole.Connections, busRole, bus))
                {
                    ShowFileManager.Log.Error(String.Format(A.EHC.H(139701), bus.Name, bus.ID));
                    return false;
                }
            }
            return true;
        }

        private bool LoadBusRoleConnectionsFromPersistentModel(List<PersistentSystemModelBusRoleConnection> persistent,
                                                               BusRole busRole, Bus bus)
        {
            if (busRole == null)
            {
                return false;
            }
            if (persistent == null)
            {
                return true;
            }
            // Unlike the other loaders, this one logs and skips a bad connection instead of ending
            // the loop, so every valid connection is still applied. Example: with three saved
            // connections where the second names an unknown device ID, the first and third
            // interfaces get this role and the method returns false.
            var result = true;
            foreach (var persistentConnection in persistent)
            {
                if (persistentConnection.Port == null || persistentConnection.Device.Equals(Guid.Empty))
                {
                	ShowFileManager.Log.Error(A.EHC.H(140085));
                    result = false;
                    continue;
                }
                // The device must already be in the model. Devices skipped through
                // knownEmptyDevices are never created, so connections to them fail here.
                ISystemDevice device = _model.GetDevice(persistentConnection.Device);
                if (device == null)
                {
                	ShowFileManager.Log.Error(String.Format(A.EHC.H(139990), persistentConnection.Device, bus.Name, bus.ID));
                    result = false;
                    continue;
                }
                BusInterface busInterface = device.FindBusInterface(persistentConnection.Port);
                if (busInterface == null)
                {
                	ShowFileManager.Log.Error(String.Format(A.EHC.H(139905), persistentConnection.Port, bus.Name, bus.ID));
                    result = false;
                    continue;
                }
                // Assigning the role to the interface's BusConnection is the whole link made by
                // this method; nothing is set on the role side here.
                busInterface.BusConnection = busRole;
            }
            return result;
        }

        private static bool LoadAttributesFromPersistentModel(List<PersistentSystemModelAttribute> persistent,
                                                              IAttributedElement element)
        {
            if (element == null)
            {
                return false;
            }
            if (persistent == null)
            {
                return true;
            }
            // Attributes are matched by name against the element. Their values are held as strings
            // in the persistent model and converted by each accessor's TryParse.
            foreach (var persistentAttribute in persistent)
            {
                if (persistentAttribute.Name == null)
                {
                    ShowFileManager.Log.Error(A.EHC.H(140280));
                    return false;
                }
                AttributeAccessorBase attr = element.FindAttribute(persistentAttribute.Name);
                // A missing attribute fails the load unless its name is in
                // knownNonImplementedAttributes. Example: a saved name found in that list is
                // skipped and the loop moves on, while any other unknown name is logged and
                // returns false.
                if (attr == null)
                {
                    var found = false;
                    foreach (var T in knownNonImplementedAttributes)
                    {
                        if (T == persistentAttribute.Name)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (found == false)
                    {
                        ShowFileManager.Log.ErrorFormat(A.EHC.H(140235), persistentAttribute.Name);
                        return false;
                    }
                }
                else
                {
                    // A value the accessor cannot parse fails the element, but attributes earlier
                    // in the list have already been set.
                    if (!attr.TryParse(persistentAttribute.Value))
                    {
                        ShowFileManager.Log.ErrorFormat(A.EHC.H(140178), persistentAttribute.Name);
                        return false;
                    }
                }
            }
            return true;
        }

        private BusType FindBusType(string name)
        {
            BusType result;
            // Returns null for an unknown name instead of throwing, and callers turn that into a
            // logged failure.
            return _busTypes.TryGetValue(name, out result) ? result : null;
        }

        /// <summary>
        /// Updates a system device based upon the "device" persistent (past) object.
        /// </summary>
        /// <param name="device">The past "device" object</param>
        /// <returns>Whether this succeeded or not</returns>
        private bool TryLoadDeviceFromPersistentModel(PersistentSystemModelDevice device)
        {
            // The same checks, type handling and create-or-reuse as LoadDeviceFromPersistentModel,
            // ending after bus interfaces; no name is suggested or registered here.
            if ((device == null) || (device.Type == null) || (device.Manufacturer == null) || device.ID.Equals(Guid.Empty))
            {
                ShowFileManager.Log.Error(A.EHC.H(139202));
                return false;
            }
            ISystemDeviceType type = _model.FindDeviceType(device.Manufacturer, device.Type);
            if (type == null)
            {
                foreach (var t in knownEmptyDevices)
                {
                    if (t == device.Type)
                    {
                        return true;
                    }
                }
                ShowFileManager.Log.ErrorFormat(A.EHC.H(139093), device.Manufacturer, device.Type);
                return false;
            }
            // Now, either create a new device or reuse an existing
            ISystemDevice dev = _model.GetDevice(device.ID) ?? _model.Create(type, device.ID);
            if (!LoadAttributesFromPersistentModel(device.Attributes, dev))
            {
                return false;
            }

            if (!LoadBusInterfacesFromPersistentModel(device.BusInterfaces, dev))
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Updates a bus based upon the "bus" persistent (past) object. This is used when we want to update a existing bus, with a new one.
        /// </summary>
        /// <param name="persistent">The past "bus" object</param>
        /// <returns>Whether this succeeded or not</returns>
        private bool TryLoadBusConnectionFromPersistentModel(PersistentSystemModelBusConnection persistent)
        {
            if ((persistent == null) || (persistent.Type == null) || persistent.ID.Equals(Guid.Empty))
            {
            	ShowFileManager.Log.Error(A.EHC.H(139624));
                return false;
            }

            BusType busType = FindBusType(persistent.Type);
            if (busType == null)
            {
            	ShowFileManager.Log.ErrorFormat(A.EHC.H(139553), persistent.Type);
                return false;
            }

            // An existing bus is reused silently; unlike LoadBusConnectionFromPersistentModel,
            // this does not set _hasUpdatedBusConnections.
            Bus bus = _model.GetBus(persistent.ID);
            if (bus == null)
            {
                bus = _model.Create(busType, persistent.ID, -1, null);
            }

            if (!LoadAttributesFromPersistentModel(persistent.Attributes, bus))
            {
                return false;
            }

            if (!LoadBusRolesFromPersistentModel(persistent.BusRoles, bus))
            {
                return false;
            }

            UniqueNameComponent nameComponent = _model.FindUniqueNameComponent(bus.Type);
            // This path registers the bus name with the name component, as the Load path does.
            nameComponent?.RegisterNameWithoutCheck(bus.Name);
            return true;
        }
    }
}
