// Stand-in: the Communication block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Engine
{
    internal sealed class CommunicationRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly CommunicationRuntimeBlockFactory Instance = new CommunicationRuntimeBlockFactory();

        private CommunicationRuntimeBlockFactory()
            : base("Communication")
        {
        }
    }
}
