// Stand-in: stands in for SympholightCore.Workflow.Blocks.Dali.DaliPushButtonBlockFactory while its real file
// (src/SympholightCore/Workflow/Blocks/Dali/DaliPushButtonBlockFactory.cs) is out of the build: its block type (BSS), its design-time block (ESS) and the target block base of DaliPushButtonBlock (AbstractTargetBlock) exist nowhere in the tree, and its design-time factory is a stand-in.
// This factory gives saved DaliPushButton blocks a runtime block that does nothing, so the program
// starts and shows holding them load.
namespace SympholightCore.Workflow.Blocks.Dali
{
    internal sealed class DaliPushButtonBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        /// <summary>
        /// Takes what CoreLifetimeManager passes to the block's factory; the stand-in uses none of it.
        /// </summary>
        public DaliPushButtonBlockFactory(params object[] services)
            : base("DaliPushButton")
        {
        }
    }
}
