// Stand-in: the TriggerNotification block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Engine
{
    internal sealed class TriggerNotificationRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly TriggerNotificationRuntimeBlockFactory Instance = new TriggerNotificationRuntimeBlockFactory();

        private TriggerNotificationRuntimeBlockFactory()
            : base("TriggerNotification")
        {
        }
    }
}
