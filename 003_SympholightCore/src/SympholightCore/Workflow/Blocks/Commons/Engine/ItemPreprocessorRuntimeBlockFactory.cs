// Stand-in: the ItemPreprocessor block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Engine
{
    internal sealed class ItemPreprocessorRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly ItemPreprocessorRuntimeBlockFactory Instance = new ItemPreprocessorRuntimeBlockFactory();

        private ItemPreprocessorRuntimeBlockFactory()
            : base("ItemPreprocessor")
        {
        }
    }
}
