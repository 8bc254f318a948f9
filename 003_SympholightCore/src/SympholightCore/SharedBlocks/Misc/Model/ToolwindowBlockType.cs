/*
 * Declares a block type with one event output and no properties or interchangeable inputs; the
 * output descriptor is initialised before the static constructor uses it.
 */
using A;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.SharedBlocks.Misc.Model
{
    internal class ToolwindowBlockType
    {
        public static readonly IBlockType Type;
        public static readonly EventOutPortDescriptor EventOutput = new EventOutPortDescriptor(EHC.H(107082), EHC.H(107113));

        static ToolwindowBlockType()
        {
            Type = new BlockType(EHC.H(107136), EHC.H(107177), false, new IPortDescriptor[] { EventOutput }, null, null);
        }
    }
}
