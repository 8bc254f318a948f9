// Stand-in: the EnOceanCommandReceiver block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.EnOcean.Model
{
    internal sealed class EnOceanCommandReceiverDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly EnOceanCommandReceiverDesignTimeBlockFactory Instance = new EnOceanCommandReceiverDesignTimeBlockFactory();

        private EnOceanCommandReceiverDesignTimeBlockFactory()
            : base("EnOceanCommandReceiver")
        {
        }
    }
}
