// Stand-in: the UpwardMerge block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Model
{
    internal sealed class UpwardMergeDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly UpwardMergeDesignTimeBlockFactory Instance = new UpwardMergeDesignTimeBlockFactory();

        private UpwardMergeDesignTimeBlockFactory()
            : base("UpwardMerge")
        {
        }
    }
}
