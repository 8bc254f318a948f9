// Stand-in: the DaliCommandReceiver block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Dali.Model
{
    internal sealed class DaliCommandReceiverDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly DaliCommandReceiverDesignTimeBlockFactory Instance = new DaliCommandReceiverDesignTimeBlockFactory();

        private DaliCommandReceiverDesignTimeBlockFactory()
            : base("DaliCommandReceiver")
        {
        }
    }
}
