using Torverex.Devices.Contracts.Internal.Configuration.Types;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Dali;

namespace SympholightCore.Workflow.Blocks.Dali
{
    /// <summary>
    /// Used to support hardware Dali input occupancy sensor.
    /// </summary>
    internal static class DaliInputOccupancySensorBlock
    {
        #region Workflow chart ports
        /// <summary>
        /// DALI state port.
        /// </summary>
        internal static readonly BoolPortDescriptor PortDaliState = new BoolPortDescriptor("DALIState", "DALIState", PortDirection.Out, AllowedPortModes.Active);

        /// <summary>
        /// Fires when the sensor signals occupancy.
        /// </summary>
        internal static readonly EventOutPortDescriptor PortOccupancy = new EventOutPortDescriptor("DALIOccupancy", "DALIOccupancy");

        /// <summary>
        /// Fires when the timeout after the last occupancy has run out (retriggerable mode).
        /// </summary>
        internal static readonly EventOutPortDescriptor PortTimeout = new EventOutPortDescriptor("DALITimeout", "DALITimeout");
        #endregion

        #region Workflow properties

        /// <summary>
        /// Off by default: each detection fires occupancy with no timeout tracking.
        /// </summary>
        internal static readonly BlockPropertyDescriptor DaliInputOccupancySensorRetriggerable = new BoolBlockPropertyDescriptor("DALIInputOccupancySensorRetriggerable", "DALIInputOccupancySensorRetriggerable",
            false, WorkflowPropertyAccess.DesignTimeRuntimeReadable, PackManager.GetStringToken("DALIInputOccupancySensorRetriggerable"), PackManager.GetStringToken("DALIInputOccupancySensorRetriggerableDescription"));

        /// <summary>
        /// Default timeout in seconds, matching the initial field value in the runtime block.
        /// </summary>
        internal static readonly BlockPropertyDescriptor DaliInputOccupancySensorTimeout = new DoubleBlockPropertyDescriptor("DALIInputOccupancySensorTimeout", "DALIInputOccupancySensorTimeout",
            DaliDevicesInfo.DaliSensorTimer * 0.001, WorkflowPropertyAccess.DesignTimeRuntimeReadable, PackManager.GetStringToken("DALIInputOccupancySensorTimeout"),
            PackManager.GetStringToken("DALIInputOccupancySensorTimeoutDescription"));

        #endregion

        #region Block descriptors
        /// <summary>
        /// Notes that the DALI occupancy has been signaled.
        /// </summary>
        internal static readonly IBlockType RealBlockType = new BlockType("DaliOccupancySensor", "DaliOccupancySensor", false,
            new IPortDescriptor[] { PortDaliState, PortOccupancy, PortTimeout },
            new[] { DaliInputOccupancySensorRetriggerable, DaliInputOccupancySensorTimeout });
        #endregion
    }
}
