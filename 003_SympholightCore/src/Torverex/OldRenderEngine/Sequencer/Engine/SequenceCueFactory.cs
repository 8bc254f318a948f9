// Stand-in for the product's renderer (Torverex.OldRenderEngine).
using System;
using Torverex.Content.Model;

namespace Torverex.OldRenderEngine.Sequencer.Engine
{
    /// <summary>
    /// Makes the runtime objects of sequence cues.
    /// </summary>
    public sealed class SequenceCueFactory : ContentObjectFactory
    {
        public SequenceCueFactory()
            : base(SequenceCue.Type)
        {
        }

        public override RuntimeContentObject CreateInstance(RuntimeContent owner, Guid id, object designTimeObjectIdentificator)
        {
            return new SequenceCueImpl(owner, id, designTimeObjectIdentificator);
        }
    }
}
