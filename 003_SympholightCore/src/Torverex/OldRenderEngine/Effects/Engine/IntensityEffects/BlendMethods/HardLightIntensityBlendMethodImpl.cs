// Stand-in for the product's renderer (Torverex.OldRenderEngine): the blend method's runtime
// object; the blending maths is not rebuilt.
using Torverex.Content.Model;
using Torverex.Content.Model.IntensityEffects.BlendMethods;
using Torverex.OldRenderEngine.Sequencer.Engine;

namespace Torverex.OldRenderEngine.Effects.Engine.IntensityEffects.BlendMethods
{
    /// <summary>
    /// The HardLight blend method of intensity effects.
    /// </summary>
    public static class HardLightIntensityBlendMethodImpl
    {
        public static readonly ContentObjectType Type = new ContentObjectType("HardLightIntensityBlending", "HardLightIntensityBlending", new ContentClass("HardLightIntensityBlending", "HardLight", "The HardLight blend method of intensity effects.", IntensityBlendMethod.Class, null, null));

        public static readonly ContentObjectFactory Factory = new PlainContentObjectFactory(Type);
    }
}
