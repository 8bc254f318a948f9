using Torverex.Contracts.Content;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.SymplTrace.Model
{
    /// <summary>
    /// Describes the sensor block's outputs and its presence timeout. Static field initializers run
    /// in written order, so Type must stay below every port and property it lists, or it would
    /// capture null. Ids come from nameof, so renaming a field also renames its id. The timeout is
    /// bounded to 1 through 86400 seconds, which is at most one day. That range is attached where
    /// the property is added to Type's property list. The default of 30 seconds falls inside it.
    /// Presence is reported as two event outputs, one for detection and one for the timeout. The
    /// climate, light and motion readings are active value outputs.
    /// </summary>
    public static class SymplTraceSensorBlock
    {
        /// <summary>
        /// Temperature read from the sensor.
        /// </summary>
        public static readonly DoublePortDescriptor PortTemperatureSensor = new DoublePortDescriptor(
            identifier: nameof(PortTemperatureSensor),
            displayName: A.OPS.K(30201),
            PortDirection.Out,
            AllowedPortModes.Active);

        /// <summary>
        /// The value read from the HumiditySensor.
        /// </summary>
        public static readonly DoublePortDescriptor PortHumiditySensor = new DoublePortDescriptor(
            identifier: nameof(PortHumiditySensor),
            displayName: A.OPS.K(30334),
            PortDirection.Out,
            AllowedPortModes.Active);


        /// <summary>
        /// The value read from the LightIntensitySensor.
        /// </summary>
        public static readonly DoublePortDescriptor PortLightIntensitySensor = new DoublePortDescriptor(
            identifier: nameof(PortLightIntensitySensor),
            displayName: A.OPS.K(30469),
            PortDirection.Out,
            AllowedPortModes.Active);


        /// <summary>
        /// The value read from the MotionCounter.
        /// </summary>
        public static readonly DoublePortDescriptor PortMotionCounter = new DoublePortDescriptor(
            identifier: nameof(PortMotionCounter),
            displayName: A.OPS.K(30601),
            PortDirection.Out,
            AllowedPortModes.Active);


        /// <summary>
        /// Indication of a raising flank of presence detection.
        /// </summary>
        public static readonly EventOutPortDescriptor PortPresenceDetected = new EventOutPortDescriptor(
            identifier: nameof(PortPresenceDetected),
            displayName: A.OPS.K(30726));

        /// <summary>
        /// The last detected flank was the raise of presence 
        /// or the timeout occurred after PresenceTimeout seconds.
        /// </summary>
        public static readonly EventOutPortDescriptor PortPresenceTimeout = new EventOutPortDescriptor(
            identifier: nameof(PortPresenceTimeout),
            displayName: A.OPS.K(30796));


        /// <summary>
        /// Maximum number of seconds
        /// that this block waits for presence start or presence end
        /// before signalling PortPresenceTimeout.
        /// </summary>
        public static readonly Int64BlockPropertyDescriptor PresenceTimeoutProperty = new Int64BlockPropertyDescriptor(
            identifier: nameof(PortPresenceTimeout),
            displayName: A.OPS.K(30796),
            value: 30L,
            access: WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            description: A.OPS.K(30890)
        );

        /// <summary>
        /// The IL type object of this block.
        /// </summary>
        public static readonly IBlockType Type = new DataflowBlockType(
            "tx_sympletraceSensorBlockName",
            "tx_sympletraceSensorBlockDescription", isImported : false, isDeprecated : false,
            ports: new IPortDescriptor[]
            {
                StandardInPorts.ExecutionRequest,
                StandardOutPorts.ExecutionCompleted,
                // Output Port
                PortTemperatureSensor,
                PortHumiditySensor,
                PortLightIntensitySensor,
                PortMotionCounter,
                PortPresenceDetected,
                PortPresenceTimeout
            },
            new BlockPropertyDescriptor[]
            {
                // Require in a wait event loop [1..86400]sec.
                PresenceTimeoutProperty.AddAttributes(
                    new BlockPropertyValueRangeAttribute(1L, 86400L))
            });
    }
}
