// Stand-in: stands in for SympholightCore.Workflow.Blocks.Misc.Engine.MergeWithConditionBlockFactory while its real file
// (src/SympholightCore/Workflow/Blocks/Misc/Engine/SwitchRuntimeBlocks.cs) is out of the build: the MergeWithCondition block type and the condition block base it builds on exist nowhere in the tree.
// This factory registers the block's type so the program starts and shows holding it load; the
// block does nothing.
namespace SympholightCore.Workflow.Blocks.Misc.Engine
{
    internal sealed class MergeWithConditionBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly MergeWithConditionBlockFactory Instance = new MergeWithConditionBlockFactory();

        private MergeWithConditionBlockFactory()
            : base("MergeWithCondition")
        {
        }
    }
}
