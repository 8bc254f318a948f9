// Stand-in: the SequencePause block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Sequencer.Engine
{
    internal sealed class SequencePauseRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        /// <summary>
        /// Takes what CoreLifetimeManager passes to the block's factory; the stand-in uses none of it.
        /// </summary>
        public SequencePauseRuntimeBlockFactory(params object[] services)
            : base("SequencePause")
        {
        }
    }
}
