// Stand-in: stands in for A.RdmSenderBlockFactory while its real file
// (src/A/RdmSenderBlockFactory.cs) is out of the build: the RDM command block type and the base classes it builds on exist nowhere in the tree.
// This factory registers the block's type so the program starts and shows holding it load; the
// block does nothing.
namespace A
{
    internal sealed class RdmSenderBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        /// <summary>
        /// Takes what CoreLifetimeManager passes to the block's factory; the stand-in uses none of it.
        /// </summary>
        public RdmSenderBlockFactory(params object[] services)
            : base("RdmPersistentCommand")
        {
        }
    }
}
