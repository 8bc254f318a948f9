/*
 * Declares the descriptors and block type for the unsigned long variable block: a passive string
 * value input, an event output and four properties that share one group argument. Type is
 * initialized last, so every descriptor it lists already exists. Two of the Int64 properties
 * receive their value ranges inside that initializer.
 */
using System.Net;
using Torverex.Base.Data;
using Torverex.Contracts.Internal.Data;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Device.Variables
{
    internal static class ULongVariableBlocks
    {
        public static readonly StringPortDescriptor ValueInputPortDescriptor = new StringPortDescriptor("IDOS_VARIABLE_IN", "IDOS_VARIABLE_DESC", PortDirection.In, AllowedPortModes.Passive, null, 1, 1);
        public static readonly EventOutPortDescriptor OutputEventDescriptor = new EventOutPortDescriptor("IDOS_ENTER_VARIABLE", "IDOS_ENTER_VARIABLE_DESC", null);

        public static readonly EnumBlockPropertyDescriptor<StringEncoding> EncodingDescriptor = new EnumBlockPropertyDescriptor<StringEncoding>("IDOS_ENCODING", "IDOS_ENCODING_LINE_DESC", StringEncoding.Utf8, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "IDOS_UTF_8", "IDOS_VARIABLE_GROUP");
        public static readonly StringBlockPropertyDescriptor AddressDescriptor = new StringBlockPropertyDescriptor("IDOS_ADDRESS", "IDOS_ADDRESS_LINE_DESC", IPAddress.Loopback.ToString(), WorkflowPropertyAccess.DesignTimeRuntimeReadable, "IDOS_ADDRESS_WITH_PLACEHOLDERS_UI", "IDOS_VARIABLE_GROUP");
        /// <summary>
        /// Default 1337 lies inside the range 0 to 65535 attached in Type.
        /// </summary>
        public static readonly Int64BlockPropertyDescriptor DestinationClientDescriptor = new Int64BlockPropertyDescriptor("IDOS_DESTINATION_CLIENT", "IDOS_DESTINATION_CLIENT", 1337L, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "IDOS_DESTINATION_CLIENT_LINE_DESC", "IDOS_VARIABLE_GROUP");
        /// <summary>
        /// Default -1 is the lower bound of its range, -1 to 65535, attached in Type.
        /// </summary>
        public static readonly Int64BlockPropertyDescriptor VariableNameDescriptor = new Int64BlockPropertyDescriptor("IDOS_VARIABLE_NAME", "IDOS_VARIABLE_NAME_DESC", -1L, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "IDOS_VARIABLE_NAME_LINE_DESC", "IDOS_VARIABLE_GROUP");

        /// <summary>
        /// AddAttributes is used inline, so it yields the descriptor that goes into the property
        /// array. ushort.MaxValue gives 65535 as both upper bounds. The common input and continue
        /// ports come before this type's own two ports.
        /// </summary>
        public static readonly IBlockType Type = new BlockType("IDOS_VARIABLE_ULONG_TYPE", "IDOS_VARIABLE_ULONG", false, new IPortDescriptor[]
        {
            CommonBlockDescriptors.InputPortDescriptor, CommonBlockDescriptors.ContinuePortDescriptor, ValueInputPortDescriptor, OutputEventDescriptor
        }, new BlockPropertyDescriptor[]
        {
            EncodingDescriptor, AddressDescriptor, DestinationClientDescriptor.AddAttributes(new BlockPropertyValueRangeAttribute(0L, (long) ushort.MaxValue)), VariableNameDescriptor.AddAttributes(new BlockPropertyValueRangeAttribute(-1L, (long) ushort.MaxValue))
        });
    }
}
