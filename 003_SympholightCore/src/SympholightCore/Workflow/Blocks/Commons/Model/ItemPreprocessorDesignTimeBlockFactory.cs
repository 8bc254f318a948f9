// Stand-in: the ItemPreprocessor block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Model
{
    internal sealed class ItemPreprocessorDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly ItemPreprocessorDesignTimeBlockFactory Instance = new ItemPreprocessorDesignTimeBlockFactory();

        private ItemPreprocessorDesignTimeBlockFactory()
            : base("ItemPreprocessor")
        {
        }
    }
}
