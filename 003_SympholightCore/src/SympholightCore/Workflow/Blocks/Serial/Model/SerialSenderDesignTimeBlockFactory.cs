// Stand-in: the SerialSender block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Serial.Model
{
    internal sealed class SerialSenderDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly SerialSenderDesignTimeBlockFactory Instance = new SerialSenderDesignTimeBlockFactory();

        private SerialSenderDesignTimeBlockFactory()
            : base("SerialSender")
        {
        }
    }
}
