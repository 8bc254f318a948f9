// Stand-in: the Constant block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Engine
{
    internal sealed class ConstantRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly ConstantRuntimeBlockFactory Instance = new ConstantRuntimeBlockFactory();

        private ConstantRuntimeBlockFactory()
            : base("Constant")
        {
        }
    }
}
