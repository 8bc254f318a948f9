// Stand-in: the EnOceanDimmerTable block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.EnOcean.Engine
{
    internal sealed class EnOceanDimmerTableRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly EnOceanDimmerTableRuntimeBlockFactory Instance = new EnOceanDimmerTableRuntimeBlockFactory();

        private EnOceanDimmerTableRuntimeBlockFactory()
            : base("EnOceanDimmerTable")
        {
        }
    }
}
