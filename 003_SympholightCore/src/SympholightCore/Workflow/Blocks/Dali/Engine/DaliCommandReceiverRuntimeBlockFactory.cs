// Stand-in: the DaliCommandReceiver block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Dali.Engine
{
    internal sealed class DaliCommandReceiverRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly DaliCommandReceiverRuntimeBlockFactory Instance = new DaliCommandReceiverRuntimeBlockFactory();

        private DaliCommandReceiverRuntimeBlockFactory()
            : base("DaliCommandReceiver")
        {
        }
    }
}
