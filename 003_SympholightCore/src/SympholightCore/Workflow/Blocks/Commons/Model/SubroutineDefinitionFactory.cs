// Stand-in: the SubroutineDefinition block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Model
{
    internal sealed class SubroutineDefinitionFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly SubroutineDefinitionFactory Instance = new SubroutineDefinitionFactory();

        private SubroutineDefinitionFactory()
            : base("SubroutineDefinition")
        {
        }
    }
}
