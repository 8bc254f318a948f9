// Stand-in: the UpwardSplit block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Model
{
    internal sealed class UpwardSplitDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly UpwardSplitDesignTimeBlockFactory Instance = new UpwardSplitDesignTimeBlockFactory();

        private UpwardSplitDesignTimeBlockFactory()
            : base("UpwardSplit")
        {
        }
    }
}
