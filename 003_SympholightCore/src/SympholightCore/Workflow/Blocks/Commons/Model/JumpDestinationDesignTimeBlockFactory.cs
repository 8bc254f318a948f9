// Stand-in: the JumpDestination block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Model
{
    internal sealed class JumpDestinationDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly JumpDestinationDesignTimeBlockFactory Instance = new JumpDestinationDesignTimeBlockFactory();

        private JumpDestinationDesignTimeBlockFactory()
            : base("JumpDestination")
        {
        }
    }
}
