// Stand-in for the product's renderer (Torverex.OldRenderEngine): the factory makes runtime
// objects that hold the effect's property values; the effect maths and buffers are not rebuilt.
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Utils;
using Torverex.OldRenderEngine.Sequencer.Engine;
using Torverex.Scripting.Compatibility;

namespace Torverex.OldRenderEngine.Effects.Engine
{
    /// <summary>
    /// Makes the runtime objects of layered effects.
    /// </summary>
    public sealed class LayeredEffectFactory<TPosition, TValue> : PlainContentObjectFactory
    {
        public LayeredEffectFactory(ContentObjectType type, IValueBufferManager<TValue> bufferManager)
            : base(type)
        {
        }
    }
}
