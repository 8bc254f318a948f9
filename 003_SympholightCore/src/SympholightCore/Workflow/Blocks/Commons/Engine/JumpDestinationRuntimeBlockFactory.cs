// Stand-in: the JumpDestination block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Engine
{
    internal sealed class JumpDestinationRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly JumpDestinationRuntimeBlockFactory Instance = new JumpDestinationRuntimeBlockFactory();

        private JumpDestinationRuntimeBlockFactory()
            : base("JumpDestination")
        {
        }
    }
}
