namespace SympholightCore.ShowManagement.Persistence.SystemModel
{
    using System;
    using System.Collections.Generic;
    using Torverex.Contracts.Internal;
    using Torverex.Contracts.Internal.ShowManagement.Persistence;
    using Torverex.Devices.Configuration;
    using Torverex.Devices.Contracts.Internal.Configuration;
    using Torverex.Devices.Contracts.Internal.Configuration.Enums;
    using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
    using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
    using Torverex.Devices.Contracts.Internal.Configuration.Types;
    using OPS = A.OPS;

    /// <summary>
    /// The <see cref="PersistentModelReader"/> class reads a system model from a <see cref="PersistentModel"/>.
    /// </summary>
    public sealed class PersistentModelReader : IPersistentModelReader
    {
        #region Constants

        /// <summary>
        /// The persistent version number of this type of configuration model.
        /// </summary>
        public static int PersistentModelVersion;

        #endregion

        #region PrivateMember

        /// <summary>
        /// True if a bus that already existed in the system model was found while loading.
        /// </summary>
        private bool m_doAutoCreation;

        /// <summary>
        /// The system model to create.
        /// </summary>
        private readonly ISystemModel m_systemModel;

        /// <summary>
        /// The dictionary of bus types of this system.
        /// </summary>
        private readonly Dictionary<string, IBusType> m_busTypes = new Dictionary<string, IBusType>();
        #endregion

        #region SystemMethods

        /// <summary>
        /// Initializes a new instance of the <see cref="PersistentModelReader"/> class.
        /// </summary>
        /// <param name="model">The system model to create.</param>
        public PersistentModelReader(ISystemModel model)
        {
            m_systemModel = model;
            // Bus types are indexed by name once, so a bus type added to the model after
            // construction is never found by GetBusType and its busses fail to load.
            for (int i = 0; i < model.BusTypes.Count; i++) 
            {
                IBusType busType = model.BusTypes[i];
                // A later bus type with the same name overwrites an earlier one, so the last entry
                // in model.BusTypes wins for that name.
                m_busTypes[busType.Name] = busType;
            }
        }
        #endregion

        #region PrivateMethods

        /// <summary>
        /// An array that allows known device configuration types to be ignored.
        /// </summary>
        private static readonly string[] KnownDeviceConfigurationTypes = 
        {
            OPS.K(165536),
            OPS.K(165555)
        };

        /// <summary>
        /// An array that allows known attributes to be ignored.
        /// </summary>
        private static readonly string[] KnownAttributes =
        {
            OPS.K(165574),
            OPS.K(165621),
            OPS.K(165640),
            OPS.K(165677)
        };

        /// <summary>
        /// Gets the type of the editable model managed by this IConfigDocManager.
        /// </summary>
        /// <returns>A <see cref="Type"/> that represents the type of the editable configuration.</returns>
        public Type GetEditableModelType()
        {
            return typeof(Torverex.Devices.Configuration.SystemModel);
        }

        /// <summary>
        /// Gets the type of the persistent model managed by this IConfigDocManager.
        /// </summary>
        /// <returns>A <see cref="Type"/> that represents the type of the persistent configuration.</returns>
        public Type GetPersistentModelType()
        {
            return typeof(PersistentSystemModel);
        }

        /// <summary>
        /// Gets the persistent model version of this IConfigDocManager.
        /// </summary>
        /// <returns>A integer value that represents the version of the persistent model.</returns>
        public int GetPersistentModelVersion()
        {
            return 7;
        }

        /// <summary>
        /// Adds the content of a persistent model to the system model.
        /// </summary>
        /// <param name="persistentModel">The persistent object from which the system model should be updated.</param>
        /// <returns>True if successful, else false.</returns>
        public bool LoadFromPersistentModel(IPersistentModel persistentModel)
        {
            // Only version 7 is accepted, the same number the writer stamps; a file of any other
            // version is refused before the model is touched and nothing is logged.
            if (!(persistentModel is PersistentSystemModel) || persistentModel.Version != 7)
            {
                return false;
            }
            // Every return after this point must call EndUpdate first, otherwise the model stays
            // inside the file-operation update bracket.
            m_systemModel.BeginUpdate(UpdateCallerType.FileOperation);
            PersistentSystemModel persistentSystemModel = (PersistentSystemModel)persistentModel;
            // The lock flag is copied before any device is loaded, so it is already applied even
            // when a later entry makes the load return false.
            m_systemModel.BussesLocked = persistentSystemModel.BussesLocked;

            // Devices are loaded before bus connections because each connection finds its device
            // by ID in the system model; the reverse order would log every connection as an
            // unknown device.
            if (persistentSystemModel.Devices != null)
            {
                for (int i = 0; i < persistentSystemModel.Devices.Count; i++)
                {
                    PersistentSystemModelDevice persistentDevice = persistentSystemModel.Devices[i];
                    // The first failing device stops the load, but devices loaded before it stay
                    // in the system model; there is no rollback.
                    if (!LoadPersistentDevice(persistentDevice))
                    {
                        m_systemModel.EndUpdate(UpdateCallerType.FileOperation);
                        return false;
                    }
                }
            }
            if (persistentSystemModel.BusConnections != null)
            {
                for (int i = 0; i < persistentSystemModel.BusConnections.Count; i++)
                {
                    PersistentSystemModelBusConnection persistentBusConnection = persistentSystemModel.BusConnections[i];
                    // As with devices, a failing connection ends the load and keeps everything
                    // already applied.
                    if (!LoadPersistentBusConnection(persistentBusConnection))
                    {
                        m_systemModel.EndUpdate(UpdateCallerType.FileOperation);
                        return false;
                    }
                }
            }
            m_systemModel.EndUpdate(UpdateCallerType.FileOperation);
            return true;
        }

        /// <summary>
        /// Updates the contents of a persistent model to the system model under consideration of device types and devices already available.
        /// </summary>
        /// <param name="persistentModel">The persistent object from which the system model should be updated.</param>
        /// <returns>True if successful, else false.</returns>
        public bool UpdateFromPersistentModel(IPersistentModel persistentModel)
        {
            // The flag is reset before every call because the reader instance may be reused, and a
            // set flag would otherwise raise a warning on a later load.
            m_doAutoCreation = false;
            bool result = LoadFromPersistentModel(persistentModel);

			if (m_doAutoCreation)
			{
				// Logged only once per call, however many existing busses were found; the result
				// is still returned as it is.
				ShowFileManager.NotifyLog.WarnFormat(OPS.K(164250));
			}
			return result;
		}

        /// <summary>
        /// Loads the list of persistent devices into the system model.
        /// </summary>
        /// <param name="persistentDevices">The persistent devices list.</param>
        /// <returns>A boolean value that indicates if loading was successful.</returns>
        public bool LoadDevicesFromPersistentModel(List<PersistentSystemModelDevice> persistentDevices)
        {
            bool result = true;
            m_systemModel.BeginUpdate(UpdateCallerType.FileOperation);
            for (int i = 0; i < persistentDevices.Count; i++)
            {
                // The && short-circuits, so once one device fails the rest of the list is skipped
                // and not loaded at all.
                result = result && LoadPersistentDevice(persistentDevices[i]);
		    }
            m_systemModel.EndUpdate(UpdateCallerType.FileOperation);
            return result;
        }

        /// <summary>
        /// Loads the list of persistent busses into the system model.
        /// </summary>
        /// <param name="persistentBusses">The persistent busses list.</param>
        /// <returns>A boolean value that indicates if loading was successful.</returns>
        public bool LoadBussesFromPersistenModel(List<PersistentSystemModelBusConnection> persistentBusses)
        {
            bool result = true;
            m_systemModel.BeginUpdate(UpdateCallerType.FileOperation);
            for (int i = 0; i < persistentBusses.Count; i++)
            {
                // Short-circuit as above: connections after the first failure are never applied.
                result = result && LoadPersistentBusConnection(persistentBusses[i]);
            }
            m_systemModel.EndUpdate(UpdateCallerType.FileOperation);
            return result;
        }
        #endregion  

        #region InternalMethods

        /// <summary>
        /// Updates the system model from a persistent model.
        /// </summary>
        /// <param name="persistentModel">The persistent model.</param>
        /// <returns>True if successful, else false.</returns>
        public bool UpdateFromPersistentModel(PersistentModel persistentModel)
        {
            // Same version and type gate as the load path, but this path runs without
            // BeginUpdate/EndUpdate.
            if (!(persistentModel is PersistentSystemModel) || persistentModel.Version != 7)
            {
                // Don't update, persistent model is in wrong version or of wrong type.
                return false;
            }
            PersistentSystemModel persistentSystemModel = (PersistentSystemModel)persistentModel;
            m_systemModel.BussesLocked = persistentSystemModel.BussesLocked;

            if (persistentSystemModel.Devices != null)
            {
                for (int i = 0; i < persistentSystemModel.Devices.Count; i++)
                {
                    PersistentSystemModelDevice persistentDevice = persistentSystemModel.Devices[i];
                    // Unlike the load path, devices that are refreshed here do not have their
                    // names registered or suggested.
                    if (!RefreshPersistentDevice(persistentDevice))
                    {
                        return false;
                    }
                }
            }
            if (persistentSystemModel.BusConnections != null)
            {
                for (int i = 0; i < persistentSystemModel.BusConnections.Count; i++)
                {
                    PersistentSystemModelBusConnection persistentBusConnection = persistentSystemModel.BusConnections[i];
                    // A false return leaves the devices and busses already refreshed in the model.
                    if (!RefreshPersistentBusConnection(persistentBusConnection))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Loads a device from the persistent system model.
        /// </summary>
        /// <param name="persistentDevice">The persistent system model device.</param>
        /// <returns>True if successful, False else.</returns>
        private bool LoadPersistentDevice(PersistentSystemModelDevice persistentDevice)
        {
            // A device without type, without manufacturer or with an empty ID is rejected, which
            // fails the whole load.
            if (persistentDevice == null || persistentDevice.Type == null || persistentDevice.Manufacturer == null || persistentDevice.ID.Equals(Guid.Empty))
            {
                ShowFileManager.Log.Error(OPS.K(164413));
                return false;
            }
            ISystemDeviceType deviceType = m_systemModel.FindDeviceType(persistentDevice.Manufacturer, persistentDevice.Type);
            if (deviceType == null)
            {
                // Entries whose type is on the known list are skipped and count as success, so a
                // file may contain them without a matching device type.
                for (int i = 0; i < KnownDeviceConfigurationTypes.Length; i++)
                {
                    if (KnownDeviceConfigurationTypes[i] == persistentDevice.Type)
                    {
                        return true;
                    }
                }
                ShowFileManager.Log.ErrorFormat(OPS.K(164304), persistentDevice.Manufacturer, persistentDevice.Type);
                return false;
            }
            // An existing device with the same ID is reused and overwritten by the stored
            // attributes, so loading the same file twice does not create duplicates.
            ISystemDevice device = m_systemModel.GetDevice(persistentDevice.ID) ?? m_systemModel.Create(deviceType, persistentDevice.ID);

            // Attributes are applied before bus interfaces; a failure in either leaves the device
            // created but only partly filled.
            if (!LoadPersistentAttributes(persistentDevice.Attributes, device))
            {
                return false;
            }
            if (!LoadPersistentBusInterfaces(persistentDevice.BusInterfaces, device))
            {
                return false;
            }
            IUniqueNameComponent uniqueNameComponent = m_systemModel.FindUniqueNameComponent(deviceType);
            // The name is read after the attributes have been applied, so a name stored among the
            // attributes takes precedence over a suggested one.
            if (String.IsNullOrEmpty(device.Name))
            {
                // Without a unique-name component the device keeps a null name.
                device.Name = uniqueNameComponent == null ? null : uniqueNameComponent.SuggestName(device.Type.DisplayName + OPS.K(164297), false);
            }
            else if(uniqueNameComponent != null)
            {
                // A loaded name is registered without a check, so two devices from the file may
                // end up with the same name.
                uniqueNameComponent.RegisterNameWithoutCheck(device.Name);
            }
            return true;
        }

        /// <summary>
        /// Updates a device from the persistent system model under consideration of the current system.
        /// </summary>
        /// <param name="persistentDevice">The persistent system model device.</param>
        /// <returns>True if successful, False else.</returns>
        /// <remarks> All elements with same ID are preferred. If a element is unknown, a new element is created.</remarks>
        private bool RefreshPersistentDevice(PersistentSystemModelDevice persistentDevice)
        {
            // Same validation as LoadPersistentDevice so that both paths reject the same entries.
            if (persistentDevice == null || persistentDevice.Type == null || persistentDevice.Manufacturer == null || persistentDevice.ID.Equals(Guid.Empty))
            {
                ShowFileManager.Log.Error(OPS.K(164413));
                return false;
            }
            ISystemDeviceType deviceType = m_systemModel.FindDeviceType(persistentDevice.Manufacturer, persistentDevice.Type);
            if (deviceType == null)
            {
                for (int i = 0; i < KnownDeviceConfigurationTypes.Length; i++)
                {
                    if (KnownDeviceConfigurationTypes[i] == persistentDevice.Type)
                    {
                        return true;
                    }
                }
                ShowFileManager.Log.ErrorFormat(OPS.K(164304), persistentDevice.Manufacturer, persistentDevice.Type);
                return false;
            }
            // Reuses a device with the same ID if there is one; otherwise creates it with the
            // stored ID.
            ISystemDevice device = m_systemModel.GetDevice(persistentDevice.ID) ?? m_systemModel.Create(deviceType, persistentDevice.ID);

            if (!LoadPersistentAttributes(persistentDevice.Attributes, device))
            {
                return false;
            }
            if (!LoadPersistentBusInterfaces(persistentDevice.BusInterfaces, device))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Loads the attributes of a persistent device from a loaded system model.
        /// </summary>
        /// <param name="persistentAttributes">The persistent attributes.</param>
        /// <param name="system">The device or interface to which the values should be applied.</param>
        /// <returns>True if successful, False else.</returns>
        private static bool LoadPersistentAttributes(List<PersistentSystemModelAttribute> persistentAttributes, IAttributedElement system)
        {
            // A null target counts as failure, but a missing attribute list counts as success with
            // nothing to apply.
            if (system == null)
            {
                return false;
            }
            if (persistentAttributes == null)
            {
                return true;
            }
            for (int i = 0; i < persistentAttributes.Count; i++)
            {
                PersistentSystemModelAttribute persistentAttribute = persistentAttributes[i];
                // A null name fails the whole element instead of being skipped.
                if (persistentAttribute.Name != null)
                {
                    IAttributeAccessorBase attribute = system.FindAttribute(persistentAttribute.Name);
                    if (attribute != null)
                    {
                        // A value that the attribute cannot parse fails the load; attributes
                        // parsed before it keep their new values.
                        if (!attribute.TryParse(persistentAttribute.Value))
                        {
                            ShowFileManager.Log.ErrorFormat(OPS.K(165389), persistentAttribute.Name);
                            return false;
                        }
                    }
                    else
                    {
                        // An attribute name unknown to the element is tolerated only if it is on
                        // KnownAttributes; any other unknown name fails the load.
                        bool isKnown = false;
                        for (int j = 0; j < KnownAttributes.Length; j++)
                        {
                            if (KnownAttributes[j] == persistentAttribute.Name)
                            {
                                isKnown = true;
                                break;
                            }
                        }
                        if (!isKnown)
                        {
                            ShowFileManager.Log.ErrorFormat(OPS.K(165446), persistentAttribute.Name);
                            return false;
                        }
                    }
                }
                else
                {
                    ShowFileManager.Log.Error(OPS.K(165491));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Loads the bus interfaces of a persistent device from a loaded system model.
        /// </summary>
        /// <param name="persistentBusInterfaces">The persistent bus interfaces.</param>
        /// <param name="device">The device to which the bus interface should be applied.</param>
        /// <returns>True if successful, False else.</returns>
        private static bool LoadPersistentBusInterfaces(List<PersistentSystemModelBusInterface> persistentBusInterfaces, ISystemDevice device)
        {
            if (device == null)
            {
                return false;
            }
            if (persistentBusInterfaces == null)
            {
                return true;
            }
            // Every stored interface must exist on the device by name; unlike attributes, there is
            // no list of names that may be skipped.
            for (int i = 0; i < persistentBusInterfaces.Count; i++)
            {
                PersistentSystemModelBusInterface persistentBusInterface = persistentBusInterfaces[i];
                if (persistentBusInterface.Name != null)
                {
                    IBusInterface busInterface = device.FindBusInterface(persistentBusInterface.Name);
                    if (busInterface != null)
                    {
                        // Interface attributes are applied before its functions.
                        if (!LoadPersistentAttributes(persistentBusInterface.Attributes, busInterface))
                        {
                            return false;
                        }
                        if (!LoadPersistentBusInterfaceFunctions(persistentBusInterface.Functions, busInterface))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        ShowFileManager.Log.ErrorFormat(OPS.K(164492), persistentBusInterface.Name);
                        return false;
                    }
                }
                else
                {
                    ShowFileManager.Log.Error(OPS.K(164579));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Loads the bus interface functions of a persistent device from a loaded system model.
        /// </summary>
        /// <param name="persistentFunctions">The persistent bus interfaces functions.</param>
        /// <param name="busInterface">The device to which the bus interface functions should be applied.</param>
        /// <returns>True if successful, False else.</returns>
        private static bool LoadPersistentBusInterfaceFunctions(List<PersistentSystemModelBusInterfaceFunction> persistentFunctions, IBusInterface busInterface)
        {
            if (busInterface == null)
            {
                return false;
            }
            if (persistentFunctions == null)
            {
                return true;
            }
            // Each function is looked up by name on this interface; a name that is not found fails
            // the whole device.
            for (int i = 0; i < persistentFunctions.Count; i++)
            {
                PersistentSystemModelBusInterfaceFunction persistentFunction = persistentFunctions[i];
                if (persistentFunction.Name != null)
                {
                    IDeviceFunction deviceFunction = busInterface.FindFunction(persistentFunction.Name);
                    if (deviceFunction != null)
                    {
                        if (!LoadPersistentAttributes(persistentFunction.Attributes, deviceFunction))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        ShowFileManager.Log.ErrorFormat(OPS.K(164632), persistentFunction.Name);
                        return false;
                    }
                }
                else
                {
                    ShowFileManager.Log.Error(OPS.K(164721));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Loads a bus from the persistent system model.
        /// </summary>
        /// <param name="persistentBus">The persistent system model bus.</param>
        /// <returns>True if successful, False else.</returns>
        private bool LoadPersistentBusConnection(PersistentSystemModelBusConnection persistentBus)
        {
            // A connection entry needs a type and a non-empty ID; no manufacturer is stored for
            // busses.
            if (persistentBus == null || persistentBus.Type == null || persistentBus.ID.Equals(Guid.Empty))
            {
                ShowFileManager.Log.Error(OPS.K(164835));
                return false;
            }
            // Bus types come from the name map built in the constructor, not from the live model.
            IBusType busType = GetBusType(persistentBus.Type);
            if (busType == null)
            {
                ShowFileManager.Log.ErrorFormat(OPS.K(164764), persistentBus.Type);
                return false;
            }
            // A bus already in the system model is reused and m_doAutoCreation is set, which later
            // triggers the single warning in UpdateFromPersistentModel.
            IBus bus = m_systemModel.GetBus(persistentBus.ID);
            if (bus == null)
            {
                // New busses are created with the stored ID; the -1 and null arguments are passed
                // unchanged to Create.
                bus = m_systemModel.Create(busType, persistentBus.ID, -1, null);
            }
            else
            {
                m_doAutoCreation = true;
            }
            if (!LoadPersistentAttributes(persistentBus.Attributes, bus))
            {
                return false;
            }
            // Roles connect the bus to devices by ID, so the devices must already be loaded when
            // this runs.
            if (!LoadPersistentBusRoles(persistentBus.BusRoles, bus))
            {
                return false;
            }
            IUniqueNameComponent uniqueNameComponent = m_systemModel.FindUniqueNameComponent(bus.Type);
            if (uniqueNameComponent != null)
            {
                // The bus name is registered after the attributes are loaded, so it is the stored
                // name that gets registered.
                uniqueNameComponent.RegisterNameWithoutCheck(bus.Name);
            }
            return true;
        }

        /// <summary>
        /// Updates a bus from the persistent system model which is already loaded
        /// </summary>
        /// <param name="persistentBus">The persistent system model bus.</param>
        /// <returns>True if successful, False else.</returns>
        /// <remarks> Busses are preferred to be created new. If they loaded a second time duplicate names occur.</remarks>
        private bool RefreshPersistentBusConnection(PersistentSystemModelBusConnection persistentBus)
        {
            if (persistentBus == null || persistentBus.Type == null || persistentBus.ID.Equals(Guid.Empty))
            {
                ShowFileManager.Log.Error(OPS.K(164835));
                return false;
            }
            IBusType busType = GetBusType(persistentBus.Type);
            if (busType == null)
            {
                ShowFileManager.Log.ErrorFormat(OPS.K(164764), persistentBus.Type);
                return false;
            }
            // Reuses or creates the bus exactly as on load, but without setting m_doAutoCreation.
            IBus bus = m_systemModel.GetBus(persistentBus.ID) ?? m_systemModel.Create(busType, persistentBus.ID, -1, null);
            if (!LoadPersistentAttributes(persistentBus.Attributes, bus))
            {
                return false;
            }
            if (!LoadPersistentBusRoles(persistentBus.BusRoles, bus))
            {
                return false;
            }
            IUniqueNameComponent uniqueNameComponent = m_systemModel.FindUniqueNameComponent(bus.Type);
            if (uniqueNameComponent != null)
            {
                // Refresh registers the bus name as load does; both paths leave the name
                // component in the same state for the same bus.
                uniqueNameComponent.RegisterNameWithoutCheck(bus.Name);
            }
            return true;
        }

        /// <summary>
        /// Loads the connections of a persistent bus.
        /// </summary>
        /// <param name="persistentBusRoles">The persistent bus roles to load.</param>
        /// <param name="bus">The bus to which the bus role should be applied.</param>
        /// <returns>True if successful, False else.</returns>
        private bool LoadPersistentBusRoles(List<PersistentSystemModelBusRole> persistentBusRoles, IBus bus)
        {
            if (bus == null)
            {
                return false;
            }
            if (persistentBusRoles == null)
            {
                return true;
            }
            for (int i = 0; i < persistentBusRoles.Count; i++)
            {
                PersistentSystemModelBusRole persistentBusRole = persistentBusRoles[i];
                if (persistentBusRole.Name != null)
                {
                    // Every stored role must exist on the bus by name; an unknown role fails the
                    // whole bus.
                    IBusRole busRole = bus.FindRole(persistentBusRole.Name);
                    if (busRole != null)
                    {
                        if(!LoadPersistentBusRoleConnections(persistentBusRole.Connections, busRole, bus))
                        {
                            // The connection loader logs each failed entry itself; this adds one
                            // summary line naming the bus.
                            ShowFileManager.Log.Error(String.Format(OPS.K(164912), bus.Name, bus.ID));
                            return false;
                        }
                    }
                    else
                    {
                        ShowFileManager.Log.Error(OPS.K(165044) + persistentBusRole.Name);
                        return false;
                    }
                }
                else
                {
                    ShowFileManager.Log.Error(OPS.K(165081));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Loads the connections of a persistent bus role.
        /// </summary>
        /// <param name="persistentBusRoleConnections">The persistent bus role connections to load.</param>
        /// <param name="busRole">The bus role to which the bus role should be applied.</param>
        /// <param name="bus">The bus, the bus role belongs to. Be aware that the busRole.Bus may be another first by the time this method is called.</param>
        /// <returns>True if successful, False else.</returns>
        private bool LoadPersistentBusRoleConnections(List<PersistentSystemModelBusRoleConnection> persistentBusRoleConnections, IBusRole busRole, IBus bus)
        {
            if (busRole == null)
            {
                return false;
            }
            if (persistentBusRoleConnections == null)
            {
                return true;
            }
            bool result = true;
            // Unlike the other loaders, a failing connection does not stop the loop: every
            // connection is tried, and the method returns false if any one failed.
            for (int i = 0; i < persistentBusRoleConnections.Count; i++)
            {
                PersistentSystemModelBusRoleConnection persistentBusRoleConnection = persistentBusRoleConnections[i];
                // A connection needs both a port name and a non-empty device ID.
                if (persistentBusRoleConnection.Port != null && !persistentBusRoleConnection.Device.Equals(Guid.Empty))
                {
                    // Only devices already in the system model are found, which depends on devices
                    // being loaded first.
                    ISystemDevice device = m_systemModel.GetDevice(persistentBusRoleConnection.Device);
                    if (device != null)
                    {
                        IBusInterface busInterface = device.FindBusInterface(persistentBusRoleConnection.Port);
                        if (busInterface != null)
                        {
                            // Connecting ports to roles
                            busInterface.BusConnection = busRole;
                        }
                        else
                        {
                            ShowFileManager.Log.Error(String.Format(OPS.K(165116), persistentBusRoleConnection.Port, bus.Name, bus.ID));
                            result = false;
                        }
                    }
                    else
                    {
                        ShowFileManager.Log.Error(String.Format(OPS.K(165201), persistentBusRoleConnection.Device, bus.Name, bus.ID));
                        result = false;
                    }
                }
                else
                {
                    ShowFileManager.Log.Error(OPS.K(165296));
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Determines the bus type form a given name.
        /// </summary>
        /// <param name="typeName">The type name.</param>
        /// <returns>The bus type of this name if found, else null.</returns>
        private IBusType GetBusType(string typeName)
        {
            IBusType busType;
            // A null typeName makes TryGetValue throw; callers reject a null Type before they call
            // this.
            if (!m_busTypes.TryGetValue(typeName, out busType))
            {
                return null;
            }
            return busType;
        }
        #endregion
    }
}
