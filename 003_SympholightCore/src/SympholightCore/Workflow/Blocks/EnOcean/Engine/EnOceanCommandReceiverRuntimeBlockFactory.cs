// Stand-in: the EnOceanCommandReceiver block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.EnOcean.Engine
{
    internal sealed class EnOceanCommandReceiverRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly EnOceanCommandReceiverRuntimeBlockFactory Instance = new EnOceanCommandReceiverRuntimeBlockFactory();

        private EnOceanCommandReceiverRuntimeBlockFactory()
            : base("EnOceanCommandReceiver")
        {
        }
    }
}
