// Stand-in: stands in for A.GYB (the design-time factory of the DALI group block) while its real file
// (src/A/A.5.cs) is out of the build: GYB's factory base (CHB) and the observer type it takes (XAB) exist nowhere in the tree, its DALI group design-time block does not compile, and the other classes of A.5.cs miss their bases too.
// This factory registers the block's type so the program starts and shows holding DALI group
// blocks load; the block does nothing.
namespace A
{
    internal sealed class GYB : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        /// <summary>
        /// Takes what CoreLifetimeManager passes to the block's factory; the stand-in uses none of it.
        /// </summary>
        public GYB(params object[] services)
            : base("DaliGroup")
        {
        }
    }
}
