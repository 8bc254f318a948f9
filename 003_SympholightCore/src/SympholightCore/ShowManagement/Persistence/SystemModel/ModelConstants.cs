using Torverex.Devices.Interfaces.Dali;
using Torverex.Devices.Interfaces.Dali.Topology;

namespace SympholightCore.ShowManagement.Persistence.SystemModel
{
    /// <summary>
    /// Names of the persistent system model that its updaters look for and write. Where the current
    /// model defines the name (device types, bus interface kinds) the value is taken from there; the
    /// names older files used that nothing else in the program defines are the constant's own name.
    /// </summary>
    public static class ModelConstants
    {
        /// <summary>
        /// Show setting the DALI "AffectedMaxValue" of version 1 system models moves to (under the
        /// same name; no reader of another name exists).
        /// </summary>
        public const string PRODUCT_PROJECT_FILE_DALI_AFFECTEDMAXVALUE = "AffectedMaxValue";

        /// <summary>
        /// Show setting the DALI "IndirectPowerLevelCommand_PercentMax" of version 1 system models
        /// moves to (under the same name).
        /// </summary>
        public const string PRODUCT_PROJECT_FILE_DALI_INDIRECTPOWERLEVEL = "IndirectPowerLevelCommand_PercentMax";

        /// <summary>
        /// The type a DALI ballast is stored under, the name of its device type.
        /// </summary>
        public static readonly string DEVICE_TYPE_ID_DALI_BALLAST_GENERIC = DaliBallastType.DaliBallast.Name;

        /// <summary>
        /// The DALI input of a device: a device's only interface of a kind is named after the kind.
        /// </summary>
        public static readonly string DEVICE_BUS_INTERFACE_DALI_ID = DaliLineInputBusInterface.Type.Name;

        /// <summary>
        /// The address attribute of a DALI input in version 2 system models.
        /// </summary>
        public const string DEVICE_BUS_INTERFACE_ADDRESS_ID = "Address";

        /// <summary>
        /// The name version 3 gives that address (relative to the line).
        /// </summary>
        public const string DEVICE_BUS_INTERFACE_RELATIVE_ADDRESS_ID = "RelativeAddress";
    }
}
