using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorEffects.BlendMethods
{
    /// <summary>
    /// The normal blend method of color effects: the effect covers the output below by its opacity.
    /// </summary>
    public static class NormalColorBlendMethod
    {
        public static readonly ContentObjectType Type = new ContentObjectType("NormalColorBlending", "NormalColorBlending", new ContentClass("NormalColorBlending", "Normal", "The normal blend method.", ColorBlendMethod.Class, null, null));
    }
}
