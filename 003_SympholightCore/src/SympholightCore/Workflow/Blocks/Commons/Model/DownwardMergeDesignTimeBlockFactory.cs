// Stand-in: the DownwardMerge block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Model
{
    internal sealed class DownwardMergeDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly DownwardMergeDesignTimeBlockFactory Instance = new DownwardMergeDesignTimeBlockFactory();

        private DownwardMergeDesignTimeBlockFactory()
            : base("DownwardMerge")
        {
        }
    }
}
