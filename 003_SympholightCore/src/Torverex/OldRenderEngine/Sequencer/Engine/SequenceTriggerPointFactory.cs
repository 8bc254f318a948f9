// Stand-in for the product's renderer (Torverex.OldRenderEngine).
using Torverex.Content.Model;

namespace Torverex.OldRenderEngine.Sequencer.Engine
{
    /// <summary>
    /// Makes the runtime objects of sequence trigger points.
    /// </summary>
    public sealed class SequenceTriggerPointFactory : PlainContentObjectFactory
    {
        public SequenceTriggerPointFactory()
            : base(SequenceTriggerPoint.Type)
        {
        }
    }
}
