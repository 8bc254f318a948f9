// Stand-in for the product's renderer (Torverex.OldRenderEngine): the factory makes runtime
// objects that hold the effect's property values; the effect maths and buffers are not rebuilt.
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Utils;
using Torverex.OldRenderEngine.Sequencer.Engine;
using Torverex.Scripting.Compatibility;

namespace Torverex.OldRenderEngine.Effects.Engine.RgbwIntensityMapping
{
    /// <summary>
    /// Makes the runtime objects of colour-and-intensity-as-RGBW effects.
    /// </summary>
    public sealed class ColorAndIntensityAsRgbwEffectFactory<TPosition> : PlainContentObjectFactory
    {
        public ColorAndIntensityAsRgbwEffectFactory(ContentObjectType type, IValueBufferManager<RgbwColor> rgbwBufferManager, IValueBufferManager<HdrIntensity> intensityBufferManager, IValueBufferManager<ProPhotoColor> colorBufferManager)
            : base(type)
        {
        }
    }
}
