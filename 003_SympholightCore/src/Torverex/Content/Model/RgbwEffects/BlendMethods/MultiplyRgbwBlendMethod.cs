using Torverex.Content.Model;

namespace Torverex.Content.Model.RgbwEffects.BlendMethods
{
    /// <summary>
    /// The Multiply blend method of rgbw effects.
    /// </summary>
    public static class MultiplyRgbwBlendMethod
    {
        public static readonly ContentObjectType Type = new ContentObjectType("MultiplyRgbwBlending", "MultiplyRgbwBlending", new ContentClass("MultiplyRgbwBlending", "Multiply", "The Multiply blend method of rgbw effects.", RgbwBlendMethod.Class, null, null));
    }
}
