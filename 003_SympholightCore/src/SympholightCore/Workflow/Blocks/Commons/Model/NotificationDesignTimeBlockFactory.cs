// Stand-in: the Notification block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Model
{
    internal sealed class NotificationDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly NotificationDesignTimeBlockFactory Instance = new NotificationDesignTimeBlockFactory();

        private NotificationDesignTimeBlockFactory()
            : base("Notification")
        {
        }
    }
}
