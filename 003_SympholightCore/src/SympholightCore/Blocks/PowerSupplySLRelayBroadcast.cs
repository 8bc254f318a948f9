/*
 * Holds the fixed key strings, port descriptors and assembled IBlockType for the Power Supply SL
 * relay broadcast block, which the design-time factory, design-time block and runtime block all
 * refer to. The static constructor gathers thirteen input ports: three double, four Int64 and six
 * event ports. It marks the seven value ports with PortInputValuesUnqueuedAttribute and builds
 * BlockType with no properties and no interchangeable inputs.
 */
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.Library;


namespace SympholightCore.Blocks
{
    internal static class PowerSupplySLRelayBroadcast
    {
        // Public key strings
        internal static readonly string Name = "Pwr Supply SL Relay Broadcast"; // NEVER EVER CHANGE
        /// <summary>
        /// Used as the BlockType identifier in the static constructor.
        /// </summary>
        internal static readonly string Id = "PowerSupplySLRelayBroadcast"; // NEVER EVER CHANGE
        internal static readonly string Category = "Power Supply";
        internal static readonly string Description = "Controls a Power Supply attached relays";
        
        // Port Name Keys
        internal static readonly string PortNameKeyXVolts = "XVols";
        internal static readonly string PortNameKeyYVolts = "YVols";
        internal static readonly string PortNameKeyZVolts = "ZVols";
        internal static readonly string PortNameKeyOnSource = "OnSource";
        internal static readonly string PortNameKeyM1OnSource = "M1OnSource";
        internal static readonly string PortNameKeyM2OnSource = "M2OnSource";
        internal static readonly string PortNameKeyOffSource = "OffSource";
        internal static readonly string PortNameKeyM1OffSource = "M1OffSource";
        internal static readonly string PortNameKeyM2OffSource = "M2OffSource";

        // Block Port Descriptors
        internal static readonly DoublePortDescriptor D_XVOLTS = new DoublePortDescriptor(PortNameKeyXVolts, PortDirection.In, AllowedPortModes.Passive, null, 1, 1);
        /// <summary>
        /// All three double ports are passive inputs built with identical settings apart from their
        /// name key.
        /// </summary>
        internal static readonly DoublePortDescriptor D_YVOLTS = new DoublePortDescriptor(PortNameKeyYVolts, PortDirection.In, AllowedPortModes.Passive, null, 1, 1);
        internal static readonly DoublePortDescriptor D_ZVOLTS = new DoublePortDescriptor(PortNameKeyZVolts, PortDirection.In, AllowedPortModes.Passive, null, 1, 1);
        /// <summary>
        /// The four Int64 ports cover the M1 and M2 on and off sources.
        /// </summary>
        internal static readonly Int64PortDescriptor D_M1ONSOURCE = new Int64PortDescriptor(PortNameKeyM1OnSource, PortDirection.In, AllowedPortModes.Passive, null, 1, 1);
        internal static readonly Int64PortDescriptor D_M2ONSOURCE = new Int64PortDescriptor(PortNameKeyM2OnSource, PortDirection.In, AllowedPortModes.Passive, null, 1, 1);
        internal static readonly Int64PortDescriptor D_M1OFFSOURCE = new Int64PortDescriptor(PortNameKeyM1OffSource, PortDirection.In, AllowedPortModes.Passive, null, 1, 1);
        internal static readonly Int64PortDescriptor D_M2OFFSOURCE = new Int64PortDescriptor(PortNameKeyM2OffSource, PortDirection.In, AllowedPortModes.Passive, null, 1, 1);

        /// <summary>
        /// The M1 and M2 event ports reuse the name keys of the Int64 ports above, while OnSource
        /// and OffSource exist only as event ports.
        /// </summary>
        internal static readonly EventInPortDescriptor D_ON = new EventInPortDescriptor(PortNameKeyOnSource, null);
        internal static readonly EventInPortDescriptor D_M1ON = new EventInPortDescriptor(PortNameKeyM1OnSource, null);
        internal static readonly EventInPortDescriptor D_M2ON = new EventInPortDescriptor(PortNameKeyM2OnSource, null);
        internal static readonly EventInPortDescriptor D_OFF = new EventInPortDescriptor(PortNameKeyOffSource, null);
        internal static readonly EventInPortDescriptor D_M1OFF = new EventInPortDescriptor(PortNameKeyM1OffSource, null);
        internal static readonly EventInPortDescriptor D_M2OFF = new EventInPortDescriptor(PortNameKeyM2OffSource, null);

        // Full Block Definition
        internal static readonly IBlockType BlockType;

        /// <summary>
        /// Static field initializers run in textual order before this body, so every descriptor
        /// below is already constructed when it is collected.
        /// </summary>
        static PowerSupplySLRelayBroadcast()
        {
            // The order of this array is the port order handed to BlockType.
            PortDescriptor[] portDescriptors = new PortDescriptor[]
            {
                D_XVOLTS, D_YVOLTS, D_ZVOLTS, D_M1ONSOURCE, D_M2ONSOURCE, D_M1OFFSOURCE, D_M2OFFSOURCE,
                D_ON, D_M1ON, D_M2ON, D_OFF, D_M1OFF, D_M2OFF
            };

            // The block defines no configurable properties.
            BlockPropertyDescriptor[] propertyDescriptors = new BlockPropertyDescriptor[]
            {
            };

            // Attributes added after the array is built still apply, because the array holds
            // references to these same descriptor objects.
            D_XVOLTS.AddAttributes(new PortInputValuesUnqueuedAttribute());
            D_YVOLTS.AddAttributes(new PortInputValuesUnqueuedAttribute());
            D_ZVOLTS.AddAttributes(new PortInputValuesUnqueuedAttribute());
            D_M1ONSOURCE.AddAttributes(new PortInputValuesUnqueuedAttribute());
            D_M2ONSOURCE.AddAttributes(new PortInputValuesUnqueuedAttribute());
            D_M1OFFSOURCE.AddAttributes(new PortInputValuesUnqueuedAttribute());
            D_M2OFFSOURCE.AddAttributes(new PortInputValuesUnqueuedAttribute());

            InterchangeableInputDescriptor[] interchangeableInputDescriptors = new InterchangeableInputDescriptor[]
            {
                
            };

            // Assigned here rather than inline so it is built only after the descriptors are
            // complete and carry their attributes.
            BlockType = new BlockType(Id, Category, false, portDescriptors, propertyDescriptors, interchangeableInputDescriptors);
        }
    }
}
