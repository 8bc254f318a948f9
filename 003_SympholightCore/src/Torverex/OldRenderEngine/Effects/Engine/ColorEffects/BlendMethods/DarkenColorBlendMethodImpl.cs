// Stand-in for the product's renderer (Torverex.OldRenderEngine): the blend method's runtime
// object; the blending maths is not rebuilt.
using Torverex.Content.Model;
using Torverex.Content.Model.ColorEffects.BlendMethods;
using Torverex.OldRenderEngine.Sequencer.Engine;

namespace Torverex.OldRenderEngine.Effects.Engine.ColorEffects.BlendMethods
{
    /// <summary>
    /// The Darken blend method of color effects.
    /// </summary>
    public static class DarkenColorBlendMethodImpl
    {
        public static readonly ContentObjectType Type = DarkenColorBlendMethod.Type;

        public static readonly ContentObjectFactory Factory = new PlainContentObjectFactory(Type);
    }
}
