using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorEffects.BlendMethods
{
    /// <summary>
    /// The Multiply blend method of color effects.
    /// </summary>
    public static class MultiplyColorBlendMethod
    {
        public static readonly ContentObjectType Type = new ContentObjectType("MultiplyColorBlending", "MultiplyColorBlending", new ContentClass("MultiplyColorBlending", "Multiply", "The Multiply blend method of color effects.", ColorBlendMethod.Class, null, null));
    }
}
