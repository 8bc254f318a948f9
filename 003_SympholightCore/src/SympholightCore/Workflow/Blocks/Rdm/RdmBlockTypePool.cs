/*
 * Holds, as static singletons, the property and port descriptors of the Rdm block and the block
 * type assembled from them. Static initializers run in textual order, so each default and
 * descriptor is declared before the field that uses it.
 */
using Torverex.Base.Data;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.UnitTypes;
using SympholightCore.Workflow.Blocks.Rdm.Model;
using SympholightCore.Workflow.Model.FunctionDescriptors;
using Torverex.Devices.Contracts.Internal.Interfaces.Rdm;
using Torverex.Devices.Rdm.Enum;

namespace SympholightCore.Workflow.Blocks.Rdm
{
    internal static class RdmBlockTypePool
    {
        private static string name;
        public static string Description;

        /// <summary>
        /// Broadcast id whose string form becomes the default text of RdmStringDescriptor below.
        /// </summary>
        public static readonly Model.RdmDeviceIdWrapper defaultRdmIdentifier  = new Model.RdmDeviceIdWrapper(RdmUniqueId.Broadcast);
        /// <summary>
        /// An empty Guid labelled "None" is the default selection of DeviceSelect.
        /// </summary>
        public static readonly GuidDescriptionPair defaultRawRdmDeviceId = new GuidDescriptionPair(System.Guid.Empty, "None");

        public static readonly EnumBlockPropertyDescriptor<Model.RdmSenderBlockTarget> TargetDescriptor =
        new EnumBlockPropertyDescriptor<Model.RdmSenderBlockTarget>("Target", "The Rdm send target", Model.RdmSenderBlockTarget.AllControllers);

        public static readonly StringBlockPropertyDescriptor RdmStringDescriptor =
            new StringBlockPropertyDescriptor("RdmString", "The Command String described above", defaultRdmIdentifier.ToString());

        public static readonly GuidDescriptionPairBlockPropertyDescriptor DeviceSelect =
            new GuidDescriptionPairBlockPropertyDescriptor("RdmDevice", "The Rdm device id selector", defaultRawRdmDeviceId);

        /// <summary>
        /// DeviceSelect and this descriptor are not in the property list of RdmBlockType, which
        /// takes only TargetDescriptor and RdmStringDescriptor.
        /// </summary>
        public static readonly IndexDescriptionPairBlockPropertyDescriptor RdmParameterId = 
            new IndexDescriptionPairBlockPropertyDescriptor("RdmId", "The Rdm Parameter Id value.", null);

        /// <summary>
        /// The single input port that triggers a send; it accepts passive or dependency
        /// connections.
        /// </summary>
        static IPortDescriptor changePortDescriptor = new ObjectPortDescriptor("Change", "Every time this port activates a Rdm command will be sent", SympholightCore.Workflow.Model.PortDirection.In,
                SympholightCore.Workflow.Model.AllowedPortModes.Passive | SympholightCore.Workflow.Model.AllowedPortModes.Dependency, null, 1, 1);

        /// <summary>
        /// In this Rdm implementation, we expose an Dependency port to permit chaining of commands
        /// </summary>
        public static readonly SympholightCore.Workflow.Model.IBlockType RdmBlockType = new RdmBlockType("Rdm", "Rdm", true, new IPortDescriptor[] { changePortDescriptor }, new BlockPropertyDescriptor[] { TargetDescriptor, RdmStringDescriptor }, null);
    }
}
