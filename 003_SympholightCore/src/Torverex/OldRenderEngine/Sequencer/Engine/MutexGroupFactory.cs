// Stand-in for the product's renderer (Torverex.OldRenderEngine).
using System;
using Torverex.Content.Model;

namespace Torverex.OldRenderEngine.Sequencer.Engine
{
    /// <summary>
    /// Makes the runtime objects of mutex groups.
    /// </summary>
    public sealed class MutexGroupFactory : ContentObjectFactory
    {
        public MutexGroupFactory()
            : base(MutexGroup.Type)
        {
        }

        public override RuntimeContentObject CreateInstance(RuntimeContent owner, Guid id, object designTimeObjectIdentificator)
        {
            return new MutexGroupImpl(owner, id, designTimeObjectIdentificator);
        }
    }
}
