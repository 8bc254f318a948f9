// Stand-in: the DownwardSplit block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Model
{
    internal sealed class DownwardSplitDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly DownwardSplitDesignTimeBlockFactory Instance = new DownwardSplitDesignTimeBlockFactory();

        private DownwardSplitDesignTimeBlockFactory()
            : base("DownwardSplit")
        {
        }
    }
}
