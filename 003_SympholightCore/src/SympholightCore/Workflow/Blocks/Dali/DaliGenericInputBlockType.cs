using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Dali
{
    /// <summary>
    /// Block type of the generic input block of a DALI input device (a standard generic input):
    /// the ports and properties its runtime block, <see cref="DaliGenericInputBlock"/>, writes and
    /// reads, as the absolute input block has them.
    /// </summary>
    internal static class DaliGenericInputBlockType
    {
        public static readonly IBlockType BlockType = new BlockType("DaliGenericInput", "DaliGenericInput", false,
            new IPortDescriptor[] { DaliValueInputBlockDescriptors.ValuePort, DaliValueInputBlockDescriptors.ValueMinPort, DaliValueInputBlockDescriptors.ValueMaxPort, DaliValueInputBlockDescriptors.RawValuePort, DaliValueInputBlockDescriptors.ResolutionPort, DaliValueInputBlockDescriptors.UpdatePort },
            new BlockPropertyDescriptor[] { DaliValueInputBlockDescriptors.PercentModeProperty, DaliValueInputRequestUpdate.RequestUpdateProperty });
    }
}
