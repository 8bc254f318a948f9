// Stand-in: the SerialSender block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Serial.Engine
{
    internal sealed class SerialSenderRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly SerialSenderRuntimeBlockFactory Instance = new SerialSenderRuntimeBlockFactory();

        private SerialSenderRuntimeBlockFactory()
            : base("SerialSender")
        {
        }
    }
}
