// Stand-in for the product's renderer (Torverex.OldRenderEngine): the factory makes runtime
// objects that hold the effect's property values; the effect maths and buffers are not rebuilt.
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Utils;
using Torverex.OldRenderEngine.Sequencer.Engine;
using Torverex.Scripting.Compatibility;
using Torverex.Content.Model.ColorEffects.Effects;

namespace Torverex.OldRenderEngine.Effects.Engine.ColorEffects.Effects
{
    /// <summary>
    /// Makes the runtime objects of particle effects.
    /// </summary>
    public sealed class ParticleEffectFactory : PlainContentObjectFactory
    {
        public ParticleEffectFactory(IValueBufferManager<ProPhotoColor> colorBufferManager, IValueBufferManager<int> intBufferManager, IValueBufferManager<double> doubleBufferManager)
            : base(ParticleEffect.Type)
        {
        }
    }
}
