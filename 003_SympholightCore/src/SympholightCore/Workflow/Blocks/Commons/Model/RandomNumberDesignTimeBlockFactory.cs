// Stand-in: the RandomNumber block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Model
{
    internal sealed class RandomNumberDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly RandomNumberDesignTimeBlockFactory Instance = new RandomNumberDesignTimeBlockFactory();

        private RandomNumberDesignTimeBlockFactory()
            : base("RandomNumber")
        {
        }
    }
}
