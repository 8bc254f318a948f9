// Stand-in: the DaliLightSensor block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Dali.Model
{
    internal sealed class DaliLightSensorDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        /// <summary>
        /// Takes what CoreLifetimeManager passes to the block's factory; the stand-in uses none of it.
        /// </summary>
        public DaliLightSensorDesignTimeBlockFactory(params object[] services)
            : base("DaliLightSensor")
        {
        }
    }
}
