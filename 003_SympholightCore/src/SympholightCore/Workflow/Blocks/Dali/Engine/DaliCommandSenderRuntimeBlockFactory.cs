// Stand-in: the DaliCommandSender block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Dali.Engine
{
    internal sealed class DaliCommandSenderRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly DaliCommandSenderRuntimeBlockFactory Instance = new DaliCommandSenderRuntimeBlockFactory();

        private DaliCommandSenderRuntimeBlockFactory()
            : base("DaliCommandSender")
        {
        }
    }
}
