using Torverex.Contracts.Content;
using Torverex.Content.TextContent;
using System;
using System.Linq;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.SymplTrace.Model
{
    /// <summary>
    /// Describes the controller block's ports and its block type. Static field initializers run in
    /// the order they are written, so Type must stay below the port fields it lists. If it moved
    /// above them, it would capture null entries. Port ids here are string literals, so renaming a
    /// field leaves the id unchanged. Light Control is the only value input and is passive, while
    /// the two relay inputs are events. Every value output is active. The block declares no
    /// properties, so nothing on it can be configured. The two standard execution ports come first
    /// in the port list, followed by the inputs and then the outputs.
    /// </summary>
    public static class SymplTraceControllerBlock
    {
        #region Port descriptors

        /// <summary>
        /// Light Control
        /// </summary>
        public static readonly DoublePortDescriptor PortLightControl = new DoublePortDescriptor(
                id: "LightControl",
                title: "Light Control",
                PortDirection.In,
                AllowedPortModes.Passive);

        /// <summary>
        /// Close Relay
        /// </summary>
        public static readonly EventInPortDescriptor PortCloseRelay = new EventInPortDescriptor(
            id: "CloseRelay",
            title: "Close Relay");

        /// <summary>
        /// Open Relay
        /// </summary>
        public static readonly EventInPortDescriptor PortOpenRelay = new EventInPortDescriptor(
            id: "OpenRelay",
            title: "Open Relay");


        /// <summary>
        /// Current LightState
        /// </summary>
        public static readonly DoublePortDescriptor PortCurrentLightState = new DoublePortDescriptor(
                id: "CurrentLightState",
                title: "Current Light State",
                PortDirection.Out,
                AllowedPortModes.Active);

        /// <summary>
        /// Current Relay State
        /// </summary>
        public static readonly BoolPortDescriptor PortCurrentRelayState = new BoolPortDescriptor(
                id: "CurrentRelayState",
                title: "Current Realy State",
                PortDirection.Out,
                AllowedPortModes.Active);


        /// <summary>
        /// The value read from the ProximitySensor.
        /// </summary>
        public static readonly DoublePortDescriptor PortProximitySensor = new DoublePortDescriptor(
            id: "ProximitySensor",
            title: A.OPS.K(30802),
            PortDirection.Out,
            AllowedPortModes.Active);


        /// <summary>
        /// The value read from the PowerMeter.
        /// </summary>
        public static readonly DoublePortDescriptor PortPowerMeter = new DoublePortDescriptor(
            id: "PowerMeter",
            title: A.OPS.K(30878),
            PortDirection.Out,
            AllowedPortModes.Active);

        /// <summary>
        /// The value read from the VoltageMeter.
        /// </summary>
        public static readonly DoublePortDescriptor PortVoltageMeter = new DoublePortDescriptor(
            id: "VoltageMeter",
            title: A.OPS.K(30969),
            PortDirection.Out,
            AllowedPortModes.Active);


        /// <summary>
        /// The value read from the AmpereMeter.
        /// </summary>
        public static readonly DoublePortDescriptor PortAmpereMeter = new DoublePortDescriptor(
            id: "AmpereMeter",
            title: A.OPS.K(31074),
            PortDirection.Out,
            AllowedPortModes.Active);


        #endregion

        /// <summary>
        /// The IL type object of this block.
        /// </summary>
        public static readonly IBlockType Type = new DataflowBlockType(
            nameof(T.tx_sympltraceControllerBlockName),
            nameof(T.tx_sympltraceControllerBlockDescription),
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
