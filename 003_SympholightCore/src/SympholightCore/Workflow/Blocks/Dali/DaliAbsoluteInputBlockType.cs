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
            new IPortDescriptor[] { USS.ValuePort, USS.ValueMinPort, USS.ValueMaxPort, USS.RawValuePort, USS.ResolutionPort, USS.UpdatePort },
            new BlockPropertyDescriptor[] { USS.PercentModeProperty, GSS.RequestUpdateProperty });
    }
}
