namespace SympholightCore.ShowManagement.Persistence.SystemModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using Torverex.Contracts.Internal.ShowManagement.Persistence;
    using Torverex.Devices.Configuration;
    using Torverex.Devices.Contracts.Internal.Configuration;
    using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
    using Torverex.Devices.Contracts.Internal.Configuration.Attributes;

    /// <summary>
    /// The <see cref="PersistentModelWriter"/> class saves a system model to a <see cref="PersistentModel"/>.
    /// </summary>
    public sealed class PersistentModelWriter : IPersistentModelWriter
    {
        #region Constants

        /// <summary>
        /// The persistent model version number of this type of model.
        /// </summary>
        public static int PersistentModelVersion;

        #endregion

        #region PrivateMembers

        /// <summary>
        /// The system model to save.
        /// </summary>
        private readonly ISystemModel m_systemModel;

        #endregion

        #region SystemMethods

        /// <summary>
        /// Initializes a new instance of the <see cref="PersistentModelWriter"/> class.
        /// </summary>
        /// <param name="model">The system model to save.</param>
        public PersistentModelWriter(ISystemModel model)
        {
            // The model is only read; the writer never changes it.
            m_systemModel = model;
        }

        #endregion

        #region InterfaceImplementation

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
            // Must match the version the reader accepts (7); otherwise files written here are
            // refused on load.
            return 7;
        }

        /// <summary>
        /// Converts the content of the system model to a persistent model.
        /// </summary>
        /// <returns>The persistent model of the system model.</returns>
        public IPersistentModel SaveToPersistentModel()
        {
            PersistentSystemModel persistentModel = new PersistentSystemModel();
            persistentModel.Version = 7;
            // The order of Devices and BusConnections in the file matches the load order the
            // reader relies on.
            persistentModel.BussesLocked = m_systemModel.BussesLocked;
            persistentModel.Devices = SavePersistentDevies();
            persistentModel.BusConnections = SavePersistentBusses();
            return persistentModel;
        }

        /// <summary>
        /// Converts the content of a list of devices a persistent device list.
        /// </summary>
        /// <param name="devicesToSave">A list of devices to save.</param>
        /// <returns>The persistent model of the list of devices.</returns>
        public static List<PersistentSystemModelDevice> SaveDevices(IList<ISystemDevice> devicesToSave)
        {
            List<PersistentSystemModelDevice> persistentDevices = new List<PersistentSystemModelDevice>();
            for (int i = 0; i < devicesToSave.Count; i++)
            {
                ISystemDevice device = devicesToSave[i];
                // Device type is stored by name and manufacturer, the pair the reader uses in
                // FindDeviceType.
                persistentDevices.Add(new PersistentSystemModelDevice()
                {
                    ID = device.ID,
                    Type = device.Type.Name,
                    Manufacturer = device.Type.Manufacturer,
                    Attributes = SavePersistentAttributes(device),
                    BusInterfaces = SavePersistentBusInterfaces(device)
                });
            }
            return persistentDevices;
        }

        /// <summary>
        /// Converts the content of a list of busses a persistent bus list.
        /// </summary>
        /// <param name="bussesToSave">A list of busses to save.</param>
        /// <returns>The persistent model of the list of busses.</returns>
        public static List<PersistentSystemModelBusConnection> SaveBusses(IList<IBus> bussesToSave)
        {
            List<PersistentSystemModelBusConnection> persistentBusses = new List<PersistentSystemModelBusConnection>();
            for (int i = 0; i < bussesToSave.Count; i++)
            {
                IBus bus = bussesToSave[i];
                // A null entry is written as a null element so positions in the list are kept; the
                // reader rejects a null entry and fails the load.
                if (bus != null)
                {
                    persistentBusses.Add(new PersistentSystemModelBusConnection()
                    {
                        ID = bus.ID,
                        Type = bus.Type.Name,
                        Attributes = SavePersistentAttributes(bus),
                        BusRoles = SavePersistentBusRoles(bus)
                    });
                }
                else
                {
                    persistentBusses.Add(null);
                }
            }
            return persistentBusses;
        }
        #endregion

        #region InternalMethods

        /// <summary>
        /// Converts the devices of the system model to a persistent device list.
        /// </summary>
        /// <returns>The persistent model of the devices.</returns>
        private List<PersistentSystemModelDevice> SavePersistentDevies()
        {
            return SaveDevices(m_systemModel.Devices);
        }

        /// <summary>
        /// Converts the bus interfaces of a device to a persistent bus interface list.
        /// </summary>
        /// <param name="device">The device whose bus interfaces to save.</param>
        /// <returns>The persistent model of the bus interfaces.</returns>
        private static List<PersistentSystemModelBusInterface> SavePersistentBusInterfaces(ISystemDevice device)
        {
            List<PersistentSystemModelBusInterface> persistentBusInterfaces = new List<PersistentSystemModelBusInterface>();
            if (device != null)
            {
                for (int i = 0; i < device.BusInterfaces.Count; i++)
                {
                    IBusInterface busInterface = device.BusInterfaces[i];
                    // An interface is written only if it has attributes or any function has a
                    // non-null text value, so interfaces with nothing to restore are left out of
                    // the file.
                    if (busInterface.Attributes.Count > 0 || busInterface.Functions.Any(f => f.Attributes.Any(a => a.TextValue != null)))
                    {
                        persistentBusInterfaces.Add(new PersistentSystemModelBusInterface()
                        {
                            Name = busInterface.Descriptor.Name,
                            Attributes = SavePersistentAttributes(busInterface),
                            Functions = SavePersistentFunction(busInterface)
                        });
                    }
                }
            }
            return persistentBusInterfaces;
        }

        /// <summary>
        /// Converts the functions of bus interfaces of a device to a persistent bus interface function list.
        /// </summary>
        /// <param name="busInterface">The bus interface whose functions to save.</param>
        /// <returns>The persistent model of the bus interface function.</returns>
        private static List<PersistentSystemModelBusInterfaceFunction> SavePersistentFunction(IBusInterface busInterface)
        {
            List<PersistentSystemModelBusInterfaceFunction> persistentFunctions = new List<PersistentSystemModelBusInterfaceFunction>();
            if (busInterface != null)
            {
                for (int i = 0; i < busInterface.Functions.Count; i++)
                {
                    IDeviceFunction function = busInterface.Functions[i];
                    // Only functions with at least one non-null text value are written.
                    if (function.Attributes.Any(a => a.TextValue != null))
                    {
                        persistentFunctions.Add(new PersistentSystemModelBusInterfaceFunction()
                        {
                            Name = function.Class?.Name,
                            Attributes = SavePersistentAttributes(function)
                        });
                    }
                }
            }
            return persistentFunctions;
        }

        /// <summary>
        /// Converts the busses of the system model to a persistent bus list.
        /// </summary>
        /// <returns>The persistent model of the busses.</returns>
        private List<PersistentSystemModelBusConnection> SavePersistentBusses()
        {
            return SaveBusses(m_systemModel.Busses);
        }

        /// <summary>
        /// Converts the bus roles of a bus to a persistent bus role list.
        /// </summary>
        /// <param name="bus">The bus whose roles to save.</param>
        /// <returns>The persistent model of the bus roles.</returns>
        private static List<PersistentSystemModelBusRole> SavePersistentBusRoles(IBus bus)
        {
            List<PersistentSystemModelBusRole> persistentBusRoles = new List<PersistentSystemModelBusRole>();
            // Every role is written, even one with no connections, so a role with an empty
            // connection list loads as success.
            for (int i = 0; i < bus.Roles.Count; i++)
            {
                IBusRole busRole = bus.Roles[i];
                persistentBusRoles.Add(new PersistentSystemModelBusRole()
                {
                    Name = busRole.Description.Name,
                    Connections = SavePersistentBusRoleConnections(busRole)
                });
            }
            return persistentBusRoles;
        }

        /// <summary>
        /// Converts the bus connections of a bus role to a persistent bus role connection list.
        /// </summary>
        /// <param name="busRole">The bus role whose connections to save.</param>
        /// <returns>The persistent model of the bus role connections.</returns>
        private static List<PersistentSystemModelBusRoleConnection> SavePersistentBusRoleConnections(IBusRole busRole)
        {
            List<PersistentSystemModelBusRoleConnection> persistentBusRoleConnections = new List<PersistentSystemModelBusRoleConnection>();
            // Each connection stores the owning device ID and port name, the two keys the reader
            // uses to reconnect it.
            foreach (IBusInterface busInterface in busRole.Devices)
            {
                persistentBusRoleConnections.Add(new PersistentSystemModelBusRoleConnection()
                {
                    Device = busInterface.Device.ID,
                    Port = busInterface.Descriptor.Name
                });
            }
            return persistentBusRoleConnections;
        }

        /// <summary>
        /// Converts the attributes of a element to a a persistent attribute list.
        /// </summary>
        /// <param name="element">The element whose attributes to save.</param>
        /// <returns>The persistent model of the given element's attributes.</returns>
        private static List<PersistentSystemModelAttribute> SavePersistentAttributes(IAttributedElement element)
        {
            List<PersistentSystemModelAttribute> persistentAttributes = new List<PersistentSystemModelAttribute>();
            if (element != null)
            {
                // All attributes are written, including those with a null value.
                for (int i = 0; i < element.Attributes.Count; i++)
                {
                    IAttributeAccessorBase attribute = element.Attributes[i];
                    persistentAttributes.Add(new PersistentSystemModelAttribute()
                    {
                        Name = attribute.Descriptor.Identifier,
                        Value = FilterText(attribute.TextValue)
                    });
                }
            }
            return persistentAttributes;
        }

        /// <summary>
        /// Converts a string into a representation that allows the string to be saved in a xml- compatible representation.
        /// </summary>
        /// <param name="text">The string to convert.</param>
        /// <returns>The converted string.</returns>
        private static string FilterText(string text)
        {
            if (text == null)
            {
                // Null stays null so that the attribute keeps no value rather than an empty
                // string.
                return null;
            }
            StringBuilder filteredText = new StringBuilder();
            foreach (char c in text) 
            {
                // Characters are checked one at a time, so each half of a surrogate pair is tested
                // alone and may be dropped.
                if(XmlConvert.IsXmlChar(c))
                {
                    filteredText.Append(c);
                }
            }
            return filteredText.ToString();
        }
        #endregion
    }
}
