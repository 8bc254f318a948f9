// Stand-in for the product's renderer (Torverex.OldRenderEngine): the blend method's runtime
// object; the blending maths is not rebuilt.
using Torverex.Content.Model;
using Torverex.Content.Model.ColorEffects.BlendMethods;
using Torverex.OldRenderEngine.Sequencer.Engine;

namespace Torverex.OldRenderEngine.Effects.Engine.ColorEffects.BlendMethods
{
    /// <summary>
    /// The SoftLight blend method of color effects.
    /// </summary>
    public static class SoftLightColorBlendMethodImpl
    {
        public static readonly ContentObjectType Type = SoftLightColorBlendMethod.Type;

        public static readonly ContentObjectFactory Factory = new PlainContentObjectFactory(Type);
    }
}
