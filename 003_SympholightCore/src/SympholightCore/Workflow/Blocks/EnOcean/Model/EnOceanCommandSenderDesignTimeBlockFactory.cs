// Stand-in: the EnOceanCommandSender block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.EnOcean.Model
{
    internal sealed class EnOceanCommandSenderDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly EnOceanCommandSenderDesignTimeBlockFactory Instance = new EnOceanCommandSenderDesignTimeBlockFactory();

        private EnOceanCommandSenderDesignTimeBlockFactory()
            : base("EnOceanCommandSender")
        {
        }
    }
}
