/*
 * Defines the descriptors of an RDM sender workflow block: one passive input port and properties
 * for the target, the device id, the controller and the port. The static constructor creates the
 * shared defaults first, a controller pair with an empty Guid and a broadcast device id wrapper,
 * because later descriptors use them as default values. The block type itself is built last, from
 * the port array and a property array holding the target and device id properties.
 */
using System;
using Torverex.Base.Data;
using Torverex.Devices.Contracts.Internal.Interfaces.Rdm;
using SympholightCore.Workflow.Blocks.Rdm.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
    internal static partial class RdmSenderBlockType
    {
        private static string textValue;

        public static string PublicText;

        public static readonly IBlockType BlockType;

        public static readonly GuidDescriptionPair NoControllerPair;

        public static readonly RdmDeviceIdWrapper BroadcastDeviceId;

        public static readonly EnumBlockPropertyDescriptor<RdmSenderBlockTarget> TargetProperty;

        public static readonly StringBlockPropertyDescriptor DeviceIdProperty;

        public static readonly GuidDescriptionPairBlockPropertyDescriptor ControllerProperty;

        public static readonly IndexDescriptionPairBlockPropertyDescriptor PortProperty;

        // The RDM command to send.
        public static readonly ObjectPortDescriptor wl;

        static RdmSenderBlockType()
        {
            NoControllerPair = new GuidDescriptionPair(Guid.Empty, EHC.H(7742));
            // This must run before DeviceIdProperty is built, since that property's default is
            // this wrapper's string form.
            BroadcastDeviceId = new RdmDeviceIdWrapper(RdmUniqueId.Broadcast, null, EHC.H(55467));
            // The target defaults to AllControllers.
            TargetProperty = new EnumBlockPropertyDescriptor<RdmSenderBlockTarget>(EHC.H(55486), EHC.H(55529), RdmSenderBlockTarget.AllControllers, WorkflowPropertyAccess.DesignTimeRuntimeReadable, EHC.H(55554), EHC.H(55641), new IBlockDataType[0]);
            DeviceIdProperty = new StringBlockPropertyDescriptor(EHC.H(55684), EHC.H(55729), BroadcastDeviceId.ToString(), WorkflowPropertyAccess.DesignTimeRuntimeReadable, EHC.H(55760), EHC.H(55641), new IBlockDataType[0]);
            // The controller property defaults to NoControllerPair, whose Guid is Guid.Empty.
            ControllerProperty = new GuidDescriptionPairBlockPropertyDescriptor(EHC.H(56112), EHC.H(56173), NoControllerPair, WorkflowPropertyAccess.DesignTimeRuntimeReadable, EHC.H(56194), EHC.H(55641), new IBlockDataType[0]);
            PortProperty = new IndexDescriptionPairBlockPropertyDescriptor(EHC.H(56311), EHC.H(56360), null, WorkflowPropertyAccess.DesignTimeRuntimeReadable, EHC.H(56369), EHC.H(55641), new IBlockDataType[0]);
            // A passive input port, unlike the output port of the device id block, which allows
            // both modes.
            wl = new ObjectPortDescriptor(EHC.H(55282), EHC.H(55364), PortDirection.In, AllowedPortModes.Passive, null, 1, 1);
            IPortDescriptor[] portDescriptors = new IPortDescriptor[]
            {
                wl
            };
            BlockPropertyDescriptor[] blockPropertyDescriptors = new BlockPropertyDescriptor[]
            {
                TargetProperty,
                DeviceIdProperty
            };
            // The block type receives the input port array and the two properties listed just
            // above.
            BlockType = new TriggerPortBlockType(EHC.H(56496), EHC.H(56525), true, portDescriptors, blockPropertyDescriptors, null);
        }
    }
}
