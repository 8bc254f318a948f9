using Torverex.Content.Model;

namespace Torverex.Content.Model.RgbwEffects.BlendMethods
{
    /// <summary>
    /// The normal blend method of rgbw effects: the effect covers the output below by its opacity.
    /// </summary>
    public static class NormalRgbwBlendMethod
    {
        public static readonly ContentObjectType Type = new ContentObjectType("NormalRgbwBlending", "NormalRgbwBlending", new ContentClass("NormalRgbwBlending", "Normal", "The normal blend method.", RgbwBlendMethod.Class, null, null));
    }
}
