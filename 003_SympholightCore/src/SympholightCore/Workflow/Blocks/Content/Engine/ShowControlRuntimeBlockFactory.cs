// Stand-in: the ShowControl block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Content.Engine
{
    internal sealed class ShowControlRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        /// <summary>
        /// Takes what CoreLifetimeManager passes to the block's factory; the stand-in uses none of it.
        /// </summary>
        public ShowControlRuntimeBlockFactory(params object[] services)
            : base("ShowControl")
        {
        }
    }
}
