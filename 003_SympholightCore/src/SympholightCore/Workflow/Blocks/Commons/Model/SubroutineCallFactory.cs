// Stand-in: the SubroutineCall block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Model
{
    internal sealed class SubroutineCallFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly SubroutineCallFactory Instance = new SubroutineCallFactory();

        private SubroutineCallFactory()
            : base("SubroutineCall")
        {
        }
    }
}
