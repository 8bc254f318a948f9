// Stand-in: the DaliCommandSender block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Dali.Model
{
    internal sealed class DaliCommandSenderDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly DaliCommandSenderDesignTimeBlockFactory Instance = new DaliCommandSenderDesignTimeBlockFactory();

        private DaliCommandSenderDesignTimeBlockFactory()
            : base("DaliCommandSender")
        {
        }
    }
}
