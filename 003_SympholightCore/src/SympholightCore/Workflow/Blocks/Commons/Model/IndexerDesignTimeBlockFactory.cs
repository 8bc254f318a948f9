// Stand-in: the Indexer block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Model
{
    internal sealed class IndexerDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly IndexerDesignTimeBlockFactory Instance = new IndexerDesignTimeBlockFactory();

        private IndexerDesignTimeBlockFactory()
            : base("Indexer")
        {
        }
    }
}
