// Stand-in: the ContentGenerator block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    internal sealed class ContentGeneratorDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        /// <summary>
        /// Takes what CoreLifetimeManager passes to the block's factory; the stand-in uses none of it.
        /// </summary>
        public ContentGeneratorDesignTimeBlockFactory(params object[] services)
            : base("ContentGenerator")
        {
        }
    }
}
