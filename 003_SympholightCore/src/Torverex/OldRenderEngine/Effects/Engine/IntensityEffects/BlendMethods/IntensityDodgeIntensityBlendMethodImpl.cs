// Stand-in for the product's renderer (Torverex.OldRenderEngine): the blend method's runtime
// object; the blending maths is not rebuilt.
using Torverex.Content.Model;
using Torverex.Content.Model.IntensityEffects.BlendMethods;
using Torverex.OldRenderEngine.Sequencer.Engine;

namespace Torverex.OldRenderEngine.Effects.Engine.IntensityEffects.BlendMethods
{
    /// <summary>
    /// The IntensityDodge blend method of intensity effects.
    /// </summary>
    public static class IntensityDodgeIntensityBlendMethodImpl
    {
        public static readonly ContentObjectType Type = new ContentObjectType("IntensityDodgeIntensityBlending", "IntensityDodgeIntensityBlending", new ContentClass("IntensityDodgeIntensityBlending", "IntensityDodge", "The IntensityDodge blend method of intensity effects.", IntensityBlendMethod.Class, null, null));

        public static readonly ContentObjectFactory Factory = new PlainContentObjectFactory(Type);
    }
}
