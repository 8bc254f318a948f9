// Stand-in: the RandomNumber block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Engine
{
    internal sealed class RandomNumberRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly RandomNumberRuntimeBlockFactory Instance = new RandomNumberRuntimeBlockFactory();

        private RandomNumberRuntimeBlockFactory()
            : base("RandomNumber")
        {
        }
    }
}
