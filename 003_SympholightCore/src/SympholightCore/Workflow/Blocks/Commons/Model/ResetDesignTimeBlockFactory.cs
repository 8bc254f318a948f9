// Stand-in: the Reset block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Model
{
    internal sealed class ResetDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly ResetDesignTimeBlockFactory Instance = new ResetDesignTimeBlockFactory();

        private ResetDesignTimeBlockFactory()
            : base("Reset")
        {
        }
    }
}
