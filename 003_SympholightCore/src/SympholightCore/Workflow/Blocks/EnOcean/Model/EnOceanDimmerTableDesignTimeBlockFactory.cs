// Stand-in: the EnOceanDimmerTable block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.EnOcean.Model
{
    internal sealed class EnOceanDimmerTableDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly EnOceanDimmerTableDesignTimeBlockFactory Instance = new EnOceanDimmerTableDesignTimeBlockFactory();

        private EnOceanDimmerTableDesignTimeBlockFactory()
            : base("EnOceanDimmerTable")
        {
        }
    }
}
