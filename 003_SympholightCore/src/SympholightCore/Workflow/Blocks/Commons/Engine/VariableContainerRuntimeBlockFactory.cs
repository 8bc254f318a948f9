// Stand-in: the VariableContainer block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Engine
{
    internal sealed class VariableContainerRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly VariableContainerRuntimeBlockFactory Instance = new VariableContainerRuntimeBlockFactory();

        private VariableContainerRuntimeBlockFactory()
            : base("VariableContainer")
        {
        }
    }
}
