using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Dali
{
    /// <summary>
    /// Block type of the absolute input block of a DALI input device.
    /// </summary>
    internal static class DaliAbsoluteInputBlockType
    {
        public static readonly IBlockType BlockType = new BlockType("DaliAbsoluteInput", "DaliAbsoluteInput", false,
            new IPortDescriptor[] { DaliValueInputBlockDescriptors.ValuePort, DaliValueInputBlockDescriptors.ValueMinPort, DaliValueInputBlockDescriptors.ValueMaxPort, DaliValueInputBlockDescriptors.RawValuePort, DaliValueInputBlockDescriptors.ResolutionPort, DaliValueInputBlockDescriptors.UpdatePort },
            new BlockPropertyDescriptor[] { DaliValueInputBlockDescriptors.PercentModeProperty, DaliValueInputRequestUpdate.RequestUpdateProperty });
    }
}
