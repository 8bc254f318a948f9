/*
 * Converts the editable system model into its serializable form at version 4.
 * SaveToPersistentModel copies the bus lock flag and delegates to SaveDevices and SaveBusses.
 * Those two are public statics, so callers can persist a device or bus list without a writer
 * instance. Each level builds plain persistent records from the live objects: devices hold
 * attributes and bus interfaces, busses hold attributes and roles, and roles hold device/port
 * connections. Every attribute value passes through StripInvalidXmlChars, so the output holds only
 * characters XML allows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Torverex.Base.Persistence;
using Torverex.Devices;
using Torverex.Devices.Configuration;
using SympholightCore.ShowManagement.Persistence.SystemModel;

namespace SympholightCore.Topology
{
    public sealed class PersistentModelWriter : IPersistentModelWriter
    {
        #region Fields

        public static int PersistentModelVersion;
        /// <summary>
        /// Source model, read at each save, so SaveToPersistentModel reflects its state at call
        /// time.
        /// </summary>
        private readonly SystemModel m_Model;

        #endregion Fields

        #region Constructors

        public PersistentModelWriter(SystemModel model)
        {
            m_Model = model;
        }

        #endregion Constructors

        #region Methods

        public Type GetEditableModelType()
        {
            return typeof(SystemModel);
        }

        public Type GetPersistentModelType()
        {
            return typeof(PersistentSystemModel);
        }

        /// <summary>
        /// Must match the Version literal written in SaveToPersistentModel. The two values are
        /// written separately, so changing one alone would make saved models disagree with the
        /// declared version.
        /// </summary>
        public int GetPersistentModelVersion()
        {
            return 4;
        }

        public IPersistentModel SaveToPersistentModel()
        {
            return new PersistentSystemModel
            {
                Version = 4,

                BussesLocked = m_Model.BussesLocked,

                Devices = GetDevices(),
                BusConnections = GetBusses()
            };
        }

        /// <summary>
        /// Produces one record per input device, in input order. The type is stored as its name
        /// plus manufacturer, not as an object reference.
        /// </summary>
        public static List<PersistentSystemModelDevice> SaveDevices(IList<ISystemDevice> devicesToSave)
        {
            List<PersistentSystemModelDevice> devices = new List<PersistentSystemModelDevice>();

            for (int i = 0; i < devicesToSave.Count; i++)
            {
                ISystemDevice device = devicesToSave[i];

                devices.Add(new PersistentSystemModelDevice
                {
                    ID = device.ID,
                    Type = device.Type.Name,
                    Manufacturer = device.Type.Manufacturer,

                    Attributes = GetAttributes(device),
                    BusInterfaces = GetBusInterfaces(device),
                });
            }

            return devices;
        }


        /// <summary>
        /// The output has exactly one entry per input slot: a null bus yields a null entry, so
        /// index i in the result still matches index i in the input list.
        /// </summary>
        public static List<PersistentSystemModelBusConnection> SaveBusses(IList<Bus> bussesToSave)
        {
            List<PersistentSystemModelBusConnection> busses = new List<PersistentSystemModelBusConnection>();

            for (int i = 0; i < bussesToSave.Count; i++)
            {
                Bus bus = bussesToSave[i];

                if (bus != null)
                {
                    busses.Add(new PersistentSystemModelBusConnection
                    {
                        ID = bus.ID,
                        Type = bus.Type.Name,

                        Attributes = GetAttributes(bus),
                        BusRoles = GetBusRoles(bus),
                    });
                }
                else
                {
                    busses.Add(null);
                }
            }

            return busses;
        }


        private List<PersistentSystemModelDevice> GetDevices()
        {
            return SaveDevices(m_Model.Devices);
        }

        /// <summary>
        /// An interface is written only if it has attributes of its own or at least one of its
        /// functions has an attribute with non-null text; otherwise it is left out entirely.
        /// Example: an interface with no attributes whose functions all have null text values
        /// produces no record.
        /// </summary>
        private static List<PersistentSystemModelBusInterface> GetBusInterfaces(ISystemDevice device)
        {
            List<PersistentSystemModelBusInterface> busInterfaces = new List<PersistentSystemModelBusInterface>();

            if (device != null)
            {
                for (int i = 0; i < device.BusInterfaces.Count; i++)
                {
                    BusInterface busInterface = device.BusInterfaces[i];

                    if (busInterface.Attributes.Count > 0 || busInterface.Functions.Any(instance => instance.Attributes.Any(attribute => attribute.TextValue != null)))
                    {
                        busInterfaces.Add(new PersistentSystemModelBusInterface
                        {
                            Name = busInterface.Descriptor.Name,

                            Attributes = GetAttributes(busInterface),
                            Functions = GetFunctions(busInterface)
                        });
                    }
                }
            }

            return busInterfaces;
        }

        private static List<PersistentSystemModelBusInterfaceFunction> GetFunctions(BusInterface busInterface)
        {
            List<PersistentSystemModelBusInterfaceFunction> functions = new List<PersistentSystemModelBusInterfaceFunction>();

            if (busInterface != null)
            {
                for (int i = 0; i < busInterface.Functions.Count; i++)
                {
                    DeviceFunction function = busInterface.Functions[i];

                    // Same test as the interface check: a function whose attributes all have null
                    // text is dropped. A kept function still writes all of its attributes,
                    // including any with null text.
                    if (function.Attributes.Any(attribute => attribute.TextValue != null))
                    {
                        functions.Add(new PersistentSystemModelBusInterfaceFunction
                        {
                            Name = function.Descriptor.Name,

                            Attributes = GetAttributes(function)
                        });
                    }
                }
            }

            return functions;
        }

        private List<PersistentSystemModelBusConnection> GetBusses()
        {
            return SaveBusses(m_Model.Busses);
        }

        private static List<PersistentSystemModelBusRole> GetBusRoles(Bus bus)
        {
            List<PersistentSystemModelBusRole> roles = new List<PersistentSystemModelBusRole>();

            // Every role is written, even one with no connected devices, in which case its
            // connection list is empty.
            for (int i = 0; i < bus.Roles.Count; i++)
            {
                BusRole role = bus.Roles[i];

                roles.Add(new PersistentSystemModelBusRole
                {
                    Name = role.Description.Name,
                    Connections = GetConnections(role)
                });
            }

            return roles;
        }


        private static List<PersistentSystemModelBusRoleConnection> GetConnections(BusRole role)
        {
            List<PersistentSystemModelBusRoleConnection> connections = new List<PersistentSystemModelBusRoleConnection>();

            // Each connection refers to its device by ID and to the port by the interface
            // descriptor's name, not by object reference.
            foreach (BusInterface busInterface in role.Devices)
            {
                connections.Add(new PersistentSystemModelBusRoleConnection
                {
                    Device = busInterface.Device.ID,
                    Port = busInterface.Descriptor.Name
                });
            }

            return connections;
        }

        private static List<PersistentSystemModelAttribute> GetAttributes(IAttributedElement element)
        {
            List<PersistentSystemModelAttribute> attributes = new List<PersistentSystemModelAttribute>();

            if (element != null)
            {
                // Names come from the descriptor identifier. Every attribute is written, and null
                // text stays null because StripInvalidXmlChars passes null through.
                for (int i = 0; i < element.Attributes.Count; i++)
                {
                    AttributeAccessorBase attribute = element.Attributes[i];

                    attributes.Add(new PersistentSystemModelAttribute
                    {
                        Name = attribute.Descriptor.Identifier,
                        Value = StripInvalidXmlChars(attribute.TextValue)
                    });
                }
            }

            return attributes;
        }

        /// <summary>
        /// Returns a new string in which all characters that do not satisfy the XML spec have been removed from the
        /// given string.
        /// </summary>
        /// <param name="inputString">The string from which illegal XML characters should be removed.  This may be null.</param>
        /// <returns>A string that contains only characters that are valid according to the XML specification, or null if
        /// the input <paramref name="inputString"/> was null. If there were no illegal characters in the input, a new
        /// string containing all characters of that input will be returned.</returns>
        private static string StripInvalidXmlChars(string inputString)
        {
            if (inputString == null)
            {
                return null;
            }

            var sb = new StringBuilder();
            // Each char is tested on its own with XmlConvert.IsXmlChar. Example: the sequence A,
            // U+0001, B, tab, C becomes A, B, tab, C; the control character U+0001 is dropped and
            // the tab is kept.
            foreach (char c in inputString)
            {
                if (XmlConvert.IsXmlChar(c))
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        #endregion Methods
    }
}
