// Stand-in: the EffectProperty block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Content.Model
{
    internal sealed class EffectPropertyDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        /// <summary>
        /// Takes what CoreLifetimeManager passes to the block's factory; the stand-in uses none of it.
        /// </summary>
        public EffectPropertyDesignTimeBlockFactory(params object[] services)
            : base("EffectProperty")
        {
        }
    }
}
