// Stand-in: the LogNotification block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Engine
{
    internal sealed class LogNotificationRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly LogNotificationRuntimeBlockFactory Instance = new LogNotificationRuntimeBlockFactory();

        private LogNotificationRuntimeBlockFactory()
            : base("LogNotification")
        {
        }
    }
}
