using Torverex.Content.Model;

namespace Torverex.Content.Model.RgbwEffects.BlendMethods
{
    /// <summary>
    /// The Divide blend method of rgbw effects.
    /// </summary>
    public static class DivideRgbwBlendMethod
    {
        public static readonly ContentObjectType Type = new ContentObjectType("DivideRgbwBlending", "DivideRgbwBlending", new ContentClass("DivideRgbwBlending", "Divide", "The Divide blend method of rgbw effects.", RgbwBlendMethod.Class, null, null));
    }
}
