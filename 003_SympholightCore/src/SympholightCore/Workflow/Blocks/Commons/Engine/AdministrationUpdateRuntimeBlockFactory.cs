// Stand-in: the AdministrationUpdate block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Engine
{
    internal sealed class AdministrationUpdateRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly AdministrationUpdateRuntimeBlockFactory Instance = new AdministrationUpdateRuntimeBlockFactory();

        private AdministrationUpdateRuntimeBlockFactory()
            : base("AdministrationUpdate")
        {
        }
    }
}
