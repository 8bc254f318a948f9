using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorEffects.BlendMethods
{
    /// <summary>
    /// The Overlay blend method of color effects.
    /// </summary>
    public static class OverlayColorBlendMethod
    {
        public static readonly ContentObjectType Type = new ContentObjectType("OverlayColorBlending", "OverlayColorBlending", new ContentClass("OverlayColorBlending", "Overlay", "The Overlay blend method of color effects.", ColorBlendMethod.Class, null, null));
    }
}
