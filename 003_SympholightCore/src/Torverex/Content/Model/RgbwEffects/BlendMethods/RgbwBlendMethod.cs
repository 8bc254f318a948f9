using Torverex.Content.Model;

namespace Torverex.Content.Model.RgbwEffects.BlendMethods
{
    /// <summary>
    /// The blend methods of rgbw effects.
    /// </summary>
    public static class RgbwBlendMethod
    {
        public static readonly ContentClass Class = new ContentClass("RgbwBlendMode", "Rgbw Blend Mode", "How rgbw effects are blended.", null, null);
    }
}
