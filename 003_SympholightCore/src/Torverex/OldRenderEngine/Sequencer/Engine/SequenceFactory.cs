// Stand-in for the product's renderer (Torverex.OldRenderEngine).
using System;
using Torverex.Content.Model;

namespace Torverex.OldRenderEngine.Sequencer.Engine
{
    /// <summary>
    /// Makes the runtime objects of sequences.
    /// </summary>
    public sealed class SequenceFactory : ContentObjectFactory
    {
        public SequenceFactory()
            : base(Sequence.Type)
        {
        }

        public override RuntimeContentObject CreateInstance(RuntimeContent owner, Guid id, object designTimeObjectIdentificator)
        {
            return new SequenceImpl(owner, id, designTimeObjectIdentificator);
        }
    }
}
