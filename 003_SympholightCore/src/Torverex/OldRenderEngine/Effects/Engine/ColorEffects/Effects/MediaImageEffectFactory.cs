// Stand-in for the product's renderer (Torverex.OldRenderEngine): the factory makes runtime
// objects that hold the effect's property values; decoding the medium and the effect maths and
// buffers are not rebuilt.
using Torverex.Content.MediaLibrary;
using Torverex.Content.Model.ColorEffects.Effects;
using Torverex.Contracts.Internal.Utils;
using Torverex.OldRenderEngine.Sequencer.Engine;
using Torverex.Scripting.Compatibility;

namespace Torverex.OldRenderEngine.Effects.Engine.ColorEffects.Effects
{
    /// <summary>
    /// Makes the runtime objects of Image effects.
    /// </summary>
    public sealed class MediaImageEffectFactory : PlainContentObjectFactory
    {
        public MediaImageEffectFactory(IValueBufferManager<ProPhotoColor> bufferManager, MediaManager mediaManager)
            : base(MediaImageEffect.Type)
        {
        }
    }
}
