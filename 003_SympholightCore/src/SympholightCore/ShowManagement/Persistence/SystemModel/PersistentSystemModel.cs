namespace SympholightCore.ShowManagement.Persistence.SystemModel
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using OPS = A.OPS;

    /// <summary>
    /// The <see cref="PersistentSystemModel"/> class represents a persistent system model.
    /// </summary>
    [Serializable]
    public sealed class PersistentSystemModel : PersistentModel
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PersistentSystemModel"/> class.
        /// </summary>
        public PersistentSystemModel()
        {
        }

        #endregion

        #region Attributes

        /// <summary>
        /// A value indicating whether the busses are locked from user changes.
        /// </summary>
        [XmlAttribute]
        public bool BussesLocked;

        #endregion

        #region Members

        /// <summary>
        /// A list containing all devices in the system model.
        /// </summary>
        [XmlArray]
        [XmlArrayItem("Device")]
        public List<PersistentSystemModelDevice> Devices;

        /// <summary>
        /// A list containing all busses in the system model.
        /// </summary>
        [XmlArray]
        [XmlArrayItem("BusConnection")]
        public List<PersistentSystemModelBusConnection> BusConnections;

        #endregion

        #region BaseMethods

        /// <summary>
        /// Gets a short description of this persistent model.
        /// </summary>
        public override string ModelDescription 
        {
            get 
            {
            // Fixed description text for this model type; it does not depend on content.
            return OPS.K(165738);
            }
        }
        #endregion
    }

    /// <summary>
    /// The <see cref="PersistentSystemModelAttribute"/> class represents a persistent system model attribute.
    /// </summary>
    [Serializable]
    public sealed class PersistentSystemModelAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PersistentSystemModelAttribute"/> class.
        /// </summary>
        public PersistentSystemModelAttribute()
        {
        }

        /// <summary>
        /// The name of the attribute.
        /// </summary>
        [XmlAttribute]
        public string Name;

        /// <summary>
        /// The value of the attribute.
        /// </summary>
        [XmlAttribute]
        public string Value;
    }

    /// <summary>
    /// The <see cref="PersistentSystemModelBusInterface"/> class represents a persistent system model bus interface.
    /// </summary>
    [Serializable]
    public sealed class PersistentSystemModelBusInterface
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PersistentSystemModelBusInterface"/> class.
        /// </summary>
        public PersistentSystemModelBusInterface()
        {
        }

        /// <summary>
        /// The name of the bus interface.
        /// </summary>
        [XmlAttribute]
        public string Name;

        /// <summary>
        /// A list containing all attributes of the bus interface.
        /// </summary>
        [XmlArray]
        [XmlArrayItem("Attribute")]
        public List<PersistentSystemModelAttribute> Attributes;

        /// <summary>
        /// A list containing the bus interface's functions.
        /// </summary>
        [XmlArray]
        [XmlArrayItem("Function")]
        public List<PersistentSystemModelBusInterfaceFunction> Functions;
    }

    /// <summary>
    /// The <see cref="PersistentSystemModelBusInterfaceFunction"/> class represents a persistent system model bus interface function.
    /// </summary>
    [Serializable]
    public sealed class PersistentSystemModelBusInterfaceFunction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PersistentSystemModelBusInterfaceFunction"/> class.
        /// </summary>
        public PersistentSystemModelBusInterfaceFunction()
        {
        }

        /// <summary>
        /// The name of the bus interface function.
        /// </summary>
        [XmlAttribute]
        public string Name;

        /// <summary>
        /// A list containing all attributes of the bus interface function.
        /// </summary>
        [XmlArray]
        [XmlArrayItem("Attribute")]
        public List<PersistentSystemModelAttribute> Attributes;
    }

    /// <summary>
    /// The <see cref="PersistentSystemModelBusRole"/> class represents a persistent system model bus role.
    /// </summary>
    [Serializable]
    public sealed class PersistentSystemModelBusRole
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PersistentSystemModelBusRole"/> class.
        /// </summary>
        public PersistentSystemModelBusRole()
        {
        }

        /// <summary>
        /// The name of the bus role.
        /// </summary>
        [XmlAttribute]
        public string Name;

        /// <summary>
        /// A list containing all connected bus interface functions of the bus role.
        /// </summary>
        [XmlArray]
        [XmlArrayItem("Connection")]
        public List<PersistentSystemModelBusRoleConnection> Connections;
    }

    /// <summary>
    /// The <see cref="PersistentSystemModelBusRoleConnection"/> class represents a persistent system model bus role's connection.
    /// </summary>
    [Serializable]
    public sealed class PersistentSystemModelBusRoleConnection
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PersistentSystemModelBusRoleConnection"/> class.
        /// </summary>
        public PersistentSystemModelBusRoleConnection()
        {
        }

        /// <summary>
        /// The guid of the device connected to the bus role.
        /// </summary>
        [XmlAttribute]
        public Guid Device;

        /// <summary>
        /// The name of the port connected to the bus role.
        /// </summary>
        [XmlAttribute]
        public string Port;
    }

    /// <summary>
    /// The <see cref="PersistentSystemModelDevice"/> class represents a persistent system model device.
    /// </summary>
    [Serializable]
    public sealed class PersistentSystemModelDevice
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PersistentSystemModelDevice"/> class.
        /// </summary>
        public PersistentSystemModelDevice()
        {
        }

        /// <summary>
        /// The guid of the device.
        /// </summary>
        [XmlAttribute]
        public Guid ID;

        /// <summary>
        /// The type of the device.
        /// </summary>
        [XmlAttribute]
        public string Type;

        /// <summary>
        /// The device's manufacturer.
        /// </summary>
        [XmlAttribute]
        public string Manufacturer;

        /// <summary>
        /// A list containing all attributes of the device.
        /// </summary>
        [XmlArray]
        [XmlArrayItem("Attribute")]
        public List<PersistentSystemModelAttribute> Attributes;

        /// <summary>
        /// A list containing the device's bus interfaces.
        /// </summary>
        [XmlArray]
        [XmlArrayItem("BusInterface")]
        public List<PersistentSystemModelBusInterface> BusInterfaces;
    }
}
