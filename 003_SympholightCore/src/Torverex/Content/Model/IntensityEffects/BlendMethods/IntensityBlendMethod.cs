using Torverex.Content.Model;

namespace Torverex.Content.Model.IntensityEffects.BlendMethods
{
    /// <summary>
    /// The blend methods of intensity effects.
    /// </summary>
    public static class IntensityBlendMethod
    {
        public static readonly ContentClass Class = new ContentClass("IntensityBlendMode", "Intensity Blend Mode", "How intensity effects are blended.", null, null);
    }
}
