// Stand-in: the Label block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Engine
{
    internal sealed class LabelRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly LabelRuntimeBlockFactory Instance = new LabelRuntimeBlockFactory();

        private LabelRuntimeBlockFactory()
            : base("Label")
        {
        }
    }
}
