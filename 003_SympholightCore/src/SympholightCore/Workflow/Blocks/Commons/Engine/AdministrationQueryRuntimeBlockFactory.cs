// Stand-in: the AdministrationQuery block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Engine
{
    internal sealed class AdministrationQueryRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly AdministrationQueryRuntimeBlockFactory Instance = new AdministrationQueryRuntimeBlockFactory();

        private AdministrationQueryRuntimeBlockFactory()
            : base("AdministrationQuery")
        {
        }
    }
}
