// Stand-in: stands in for SympholightCore.Workflow.Blocks.Dali.DaliAbsoluteInputBlockFactory while its real file
// (src/SympholightCore/Workflow/Blocks/Dali/DaliAbsoluteInputBlockFactory.cs) is out of the build: its block type (FSS), its design-time block (NSS) and the target block base of DaliGenericInputBlock (AbstractTargetBlock) exist nowhere in the tree, and its design-time factory is a stand-in.
// This factory gives saved DaliAbsoluteInput blocks a runtime block that does nothing, so the
// program starts and shows holding them load.
namespace SympholightCore.Workflow.Blocks.Dali
{
    internal sealed class DaliAbsoluteInputBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        /// <summary>
        /// Takes what CoreLifetimeManager passes to the block's factory; the stand-in uses none of it.
        /// </summary>
        public DaliAbsoluteInputBlockFactory(params object[] services)
            : base("DaliAbsoluteInput")
        {
        }
    }
}
