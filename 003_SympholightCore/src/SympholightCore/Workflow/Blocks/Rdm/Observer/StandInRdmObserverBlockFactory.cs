// Stand-in: stands in for SympholightCore.Workflow.Blocks.Rdm.Observer.RdmObserverBlockFactory while its real file
// (src/SympholightCore/Workflow/Blocks/Rdm/Observer/RdmObserverBlockFactory.cs) is out of the build: its runtime logic lacks its constructor, port types and output cache model.
// This factory registers the block's type so the program starts and shows holding it load; the
// block does nothing.
namespace SympholightCore.Workflow.Blocks.Rdm.Observer
{
    internal sealed class RdmObserverBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        /// <summary>
        /// Takes what CoreLifetimeManager passes to the block's factory; the stand-in uses none of it.
        /// </summary>
        public RdmObserverBlockFactory(params object[] services)
            : base("RdmObserver")
        {
        }
    }
}
