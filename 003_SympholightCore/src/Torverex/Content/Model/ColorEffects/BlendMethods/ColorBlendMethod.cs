using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorEffects.BlendMethods
{
    /// <summary>
    /// The blend methods of color effects.
    /// </summary>
    public static class ColorBlendMethod
    {
        public static readonly ContentClass Class = new ContentClass("ColorBlendMode", "Color Blend Mode", "How color effects are blended.", null, null);
    }
}
