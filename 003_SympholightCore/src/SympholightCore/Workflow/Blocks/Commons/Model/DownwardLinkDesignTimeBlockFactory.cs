// Stand-in: the DownwardLink block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Model
{
    internal sealed class DownwardLinkDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly DownwardLinkDesignTimeBlockFactory Instance = new DownwardLinkDesignTimeBlockFactory();

        private DownwardLinkDesignTimeBlockFactory()
            : base("DownwardLink")
        {
        }
    }
}
