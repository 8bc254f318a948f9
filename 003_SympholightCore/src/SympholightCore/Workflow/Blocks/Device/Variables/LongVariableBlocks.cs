using System.Linq;
using Torverex.Contracts.Internal.Data;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Device.Variables
{
    /// <summary>
    /// Type of the long variable block: the ports and properties of its twin, the ULong variable
    /// block (<see cref="ULongVariableBlocks"/>), under its own identifier.
    /// </summary>
    internal static class LongVariableBlocks
    {
        public static readonly EnumBlockPropertyDescriptor<StringEncoding> EncodingDescriptor = ULongVariableBlocks.EncodingDescriptor;
        public static readonly StringBlockPropertyDescriptor AddressDescriptor = ULongVariableBlocks.AddressDescriptor;
        public static readonly Int64BlockPropertyDescriptor DestinationClientDescriptor = ULongVariableBlocks.DestinationClientDescriptor;

        public static readonly IBlockType Type = new BlockType("IDOS_VARIABLE_LONG_TYPE", "IDOS_VARIABLE_LONG", false, ULongVariableBlocks.Type.Ports.ToArray(), ULongVariableBlocks.Type.Properties.ToArray());
    }
}
