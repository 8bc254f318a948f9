// Stand-in for the product's renderer (Torverex.OldRenderEngine): the factory makes runtime
// objects that hold the effect's property values; the effect maths and buffers are not rebuilt.
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Utils;
using Torverex.OldRenderEngine.Sequencer.Engine;
using Torverex.Scripting.Compatibility;
using Torverex.Content.Model.IntensityEffects.Effects;

namespace Torverex.OldRenderEngine.Effects.Engine.IntensityEffects.Effects
{
    /// <summary>
    /// Makes the runtime objects of fading intensity effects.
    /// </summary>
    public sealed class FadeIntensityEffectFactory<TPosition> : PlainContentObjectFactory
    {
        public FadeIntensityEffectFactory(ContentObjectType type, IValueBufferManager<HdrIntensity> bufferManager)
            : base(type)
        {
        }
    }
}
