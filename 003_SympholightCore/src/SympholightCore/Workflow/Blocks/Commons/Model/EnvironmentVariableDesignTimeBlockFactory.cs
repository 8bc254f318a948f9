// Stand-in: the EnvironmentVariable block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Model
{
    internal sealed class EnvironmentVariableDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly EnvironmentVariableDesignTimeBlockFactory Instance = new EnvironmentVariableDesignTimeBlockFactory();

        private EnvironmentVariableDesignTimeBlockFactory()
            : base("EnvironmentVariable")
        {
        }
    }
}
