// Stand-in: the RootControl block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Engine
{
    internal sealed class RootControlRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly RootControlRuntimeBlockFactory Instance = new RootControlRuntimeBlockFactory();

        private RootControlRuntimeBlockFactory()
            : base("RootControl")
        {
        }
    }
}
