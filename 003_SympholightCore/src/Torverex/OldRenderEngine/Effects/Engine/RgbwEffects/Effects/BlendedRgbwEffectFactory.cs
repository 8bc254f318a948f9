// Stand-in for the product's renderer (Torverex.OldRenderEngine): the factory makes runtime
// objects that hold the effect's property values; the effect maths and buffers are not rebuilt.
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Utils;
using Torverex.OldRenderEngine.Sequencer.Engine;
using Torverex.Scripting.Compatibility;
using Torverex.Content.Model.RgbwEffects.Effects;

namespace Torverex.OldRenderEngine.Effects.Engine.RgbwEffects.Effects
{
    /// <summary>
    /// Makes the runtime objects of blended RGBW effects.
    /// </summary>
    public sealed class BlendedRgbwEffectFactory<TPosition> : PlainContentObjectFactory
    {
        public BlendedRgbwEffectFactory(ContentObjectType type, IValueBufferManager<RgbwColor> bufferManager)
            : base(type)
        {
        }
    }
}
