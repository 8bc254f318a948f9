// Stand-in: the RdmObserver block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Rdm.Model
{
    internal sealed class RdmObserverDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        /// <summary>
        /// Takes what CoreLifetimeManager passes to the block's factory; the stand-in uses none of it.
        /// </summary>
        public RdmObserverDesignTimeBlockFactory(params object[] services)
            : base("RdmObserver")
        {
        }
    }
}
