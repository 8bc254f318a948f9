// Stand-in: the Indexer block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Engine
{
    internal sealed class IndexerRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly IndexerRuntimeBlockFactory Instance = new IndexerRuntimeBlockFactory();

        private IndexerRuntimeBlockFactory()
            : base("Indexer")
        {
        }
    }
}
