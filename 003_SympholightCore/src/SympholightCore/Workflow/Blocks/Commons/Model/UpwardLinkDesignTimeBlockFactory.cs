// Stand-in: the UpwardLink block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Model
{
    internal sealed class UpwardLinkDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly UpwardLinkDesignTimeBlockFactory Instance = new UpwardLinkDesignTimeBlockFactory();

        private UpwardLinkDesignTimeBlockFactory()
            : base("UpwardLink")
        {
        }
    }
}
