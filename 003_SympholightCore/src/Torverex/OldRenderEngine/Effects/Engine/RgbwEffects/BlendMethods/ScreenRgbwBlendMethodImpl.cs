// Stand-in for the product's renderer (Torverex.OldRenderEngine): the blend method's runtime
// object; the blending maths is not rebuilt.
using Torverex.Content.Model;
using Torverex.Content.Model.RgbwEffects.BlendMethods;
using Torverex.OldRenderEngine.Sequencer.Engine;

namespace Torverex.OldRenderEngine.Effects.Engine.RgbwEffects.BlendMethods
{
    /// <summary>
    /// The Screen blend method of rgbw effects.
    /// </summary>
    public static class ScreenRgbwBlendMethodImpl
    {
        public static readonly ContentObjectType Type = ScreenRgbwBlendMethod.Type;

        public static readonly ContentObjectFactory Factory = new PlainContentObjectFactory(Type);
    }
}
