// Stand-in: the LoadShowAction block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Engine
{
    internal sealed class LoadShowActionRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly LoadShowActionRuntimeBlockFactory Instance = new LoadShowActionRuntimeBlockFactory();

        private LoadShowActionRuntimeBlockFactory()
            : base("LoadShowAction")
        {
        }
    }
}
