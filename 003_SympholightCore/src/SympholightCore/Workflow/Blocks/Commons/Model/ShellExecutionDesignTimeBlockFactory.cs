// Stand-in: the ShellExecution block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Model
{
    internal sealed class ShellExecutionDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly ShellExecutionDesignTimeBlockFactory Instance = new ShellExecutionDesignTimeBlockFactory();

        private ShellExecutionDesignTimeBlockFactory()
            : base("ShellExecution")
        {
        }
    }
}
