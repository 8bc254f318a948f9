// Stand-in: the Subroutine block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Engine
{
    internal sealed class SubroutineRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly SubroutineRuntimeBlockFactory Instance = new SubroutineRuntimeBlockFactory();

        private SubroutineRuntimeBlockFactory()
            : base("Subroutine")
        {
        }
    }
}
