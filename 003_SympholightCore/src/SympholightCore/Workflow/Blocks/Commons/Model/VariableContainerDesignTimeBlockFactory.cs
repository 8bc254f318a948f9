// Stand-in: the VariableContainer block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Model
{
    internal sealed class VariableContainerDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly VariableContainerDesignTimeBlockFactory Instance = new VariableContainerDesignTimeBlockFactory();

        private VariableContainerDesignTimeBlockFactory()
            : base("VariableContainer")
        {
        }
    }
}
