// Stand-in: the Communication block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Model
{
    internal sealed class CommunicationDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly CommunicationDesignTimeBlockFactory Instance = new CommunicationDesignTimeBlockFactory();

        private CommunicationDesignTimeBlockFactory()
            : base("Communication")
        {
        }
    }
}
