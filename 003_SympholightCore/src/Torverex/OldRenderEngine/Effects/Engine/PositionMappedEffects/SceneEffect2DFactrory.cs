// Stand-in for the product's renderer (Torverex.OldRenderEngine): the factory makes runtime
// objects that hold the effect's property values; the effect maths and buffers are not rebuilt.
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Utils;
using Torverex.OldRenderEngine.Sequencer.Engine;
using Torverex.Scripting.Compatibility;

namespace Torverex.OldRenderEngine.Effects.Engine.PositionMappedEffects
{
    /// <summary>
    /// Makes the runtime objects of scene effects.
    /// </summary>
    public sealed class SceneEffect2DFactrory<TValue> : PlainContentObjectFactory
    {
        public SceneEffect2DFactrory(ContentObjectType type, IValueBufferManager<TValue> bufferManager)
            : base(type)
        {
        }
    }
}
