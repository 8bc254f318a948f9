using Torverex.Content.Model;

namespace Torverex.Content.Model.RgbwEffects.BlendMethods
{
    /// <summary>
    /// The Difference blend method of rgbw effects.
    /// </summary>
    public static class DifferenceRgbwBlendMethod
    {
        public static readonly ContentObjectType Type = new ContentObjectType("DifferenceRgbwBlending", "DifferenceRgbwBlending", new ContentClass("DifferenceRgbwBlending", "Difference", "The Difference blend method of rgbw effects.", RgbwBlendMethod.Class, null, null));
    }
}
