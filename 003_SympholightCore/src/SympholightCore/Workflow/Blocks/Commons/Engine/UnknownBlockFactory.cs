// Stand-in: the Unknown block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Engine
{
    internal sealed class UnknownBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly UnknownBlockFactory Instance = new UnknownBlockFactory();

        private UnknownBlockFactory()
            : base("Unknown")
        {
        }
    }
}
