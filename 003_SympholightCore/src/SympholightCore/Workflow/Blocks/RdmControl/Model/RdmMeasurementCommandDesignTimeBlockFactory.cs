// Stand-in: the RdmMeasurementCommand block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.RdmControl.Model
{
    internal sealed class RdmMeasurementCommandDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        /// <summary>
        /// Takes what CoreLifetimeManager passes to the block's factory; the stand-in uses none of it.
        /// </summary>
        public RdmMeasurementCommandDesignTimeBlockFactory(params object[] services)
            : base("RdmMeasurementCommand")
        {
        }
    }
}
