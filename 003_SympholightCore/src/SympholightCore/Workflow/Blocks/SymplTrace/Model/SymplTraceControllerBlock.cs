/*
 * Describes a block with a light and relay controller interface, as static port descriptors and
 * one block type, with no runtime logic of its own. Inputs are a passive double for light control
 * and two events that close or open the relay. Outputs are active: the light state as a double,
 * the relay state as a bool, and four double meter readings whose display names come from A.OPS.K.
 * Type gathers the standard execution request and completion ports with all of these and declares
 * no properties.
 */
using Torverex.Contracts.Content;
using System;
using System.Linq;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.SymplTrace.Model
{
    /// <summary>
    /// Static field initializers run in textual order, so every port field must stay declared above
    /// Type. If one moved below it, that port would still be null when the port array is built. The
    /// identifiers are string literals rather than nameof, so renaming a field leaves the port
    /// identifier unchanged. Changing a literal changes how the port is identified.
    /// </summary>
    public static class SymplTraceControllerBlock
    {
        #region Port descriptors

        /// <summary>
        /// Light Control
        /// </summary>
        public static readonly DoublePortDescriptor PortLightControl = new DoublePortDescriptor(
                identifier: "LightControl",
                displayName: "Light Control",
                PortDirection.In,
                AllowedPortModes.Passive);

        /// <summary>
        /// Close Relay
        /// </summary>
        public static readonly EventInPortDescriptor PortCloseRelay = new EventInPortDescriptor(
            identifier: "CloseRelay",
            displayName: "Close Relay");

        /// <summary>
        /// Open Relay
        /// </summary>
        public static readonly EventInPortDescriptor PortOpenRelay = new EventInPortDescriptor(
            identifier: "OpenRelay",
            displayName: "Open Relay");


        /// <summary>
        /// Current LightState
        /// </summary>
        public static readonly DoublePortDescriptor PortCurrentLightState = new DoublePortDescriptor(
                identifier: "CurrentLightState",
                displayName: "Current Light State",
                PortDirection.Out,
                AllowedPortModes.Active);

        /// <summary>
        /// Current Relay State
        /// </summary>
        public static readonly BoolPortDescriptor PortCurrentRelayState = new BoolPortDescriptor(
                identifier: "CurrentRelayState",
                displayName: "Current Realy State",
                PortDirection.Out,
                AllowedPortModes.Active);


        /// <summary>
        /// The value read from the ProximitySensor.
        /// </summary>
        public static readonly DoublePortDescriptor PortProximitySensor = new DoublePortDescriptor(
            identifier: "ProximitySensor",
            displayName: A.OPS.K(30802),
            PortDirection.Out,
            AllowedPortModes.Active);


        /// <summary>
        /// The value read from the PowerMeter.
        /// </summary>
        public static readonly DoublePortDescriptor PortPowerMeter = new DoublePortDescriptor(
            identifier: "PowerMeter",
            displayName: A.OPS.K(30878),
            PortDirection.Out,
            AllowedPortModes.Active);

        /// <summary>
        /// The value read from the VoltageMeter.
        /// </summary>
        public static readonly DoublePortDescriptor PortVoltageMeter = new DoublePortDescriptor(
            identifier: "VoltageMeter",
            displayName: A.OPS.K(30969),
            PortDirection.Out,
            AllowedPortModes.Active);


        /// <summary>
        /// The value read from the AmpereMeter.
        /// </summary>
        public static readonly DoublePortDescriptor PortAmpereMeter = new DoublePortDescriptor(
            identifier: "AmpereMeter",
            displayName: A.OPS.K(31074),
            PortDirection.Out,
            AllowedPortModes.Active);


        #endregion

        /// <summary>
        /// The IL type object of this block.
        /// </summary>
        public static readonly IBlockType Type = new DataflowBlockType(
            "tx_sympltraceControllerBlockName",
            "tx_sympltraceControllerBlockDescription",
            isImported: false,
            false,
            ports: new IPortDescriptor[]
            {
                StandardInPorts.ExecutionRequest,
                StandardOutPorts.ExecutionCompleted,
                PortLightControl,
                PortCloseRelay,
                PortOpenRelay,
                PortCurrentLightState,
                PortCurrentRelayState,
                PortProximitySensor,
                PortPowerMeter,
                PortVoltageMeter,
                PortAmpereMeter,
            },
            new BlockPropertyDescriptor[]
            {
            });
    }
}
