// Stand-in: the EnOceanCommandSender block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.EnOcean.Engine
{
    internal sealed class EnOceanCommandSenderRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly EnOceanCommandSenderRuntimeBlockFactory Instance = new EnOceanCommandSenderRuntimeBlockFactory();

        private EnOceanCommandSenderRuntimeBlockFactory()
            : base("EnOceanCommandSender")
        {
        }
    }
}
