// Stand-in: the RdmReceiver block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Rdm.Engine
{
    internal sealed class RdmReceiverRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly RdmReceiverRuntimeBlockFactory Instance = new RdmReceiverRuntimeBlockFactory();

        private RdmReceiverRuntimeBlockFactory()
            : base("RdmReceiver")
        {
        }
    }
}
