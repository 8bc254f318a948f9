using Torverex.Content.Model;

namespace Torverex.Content.Model.IntensityEffects.BlendMethods
{
    /// <summary>
    /// The normal blend method of intensity effects: the effect covers the output below by its opacity.
    /// </summary>
    public static class NormalIntensityBlendMethod
    {
        public static readonly ContentObjectType Type = new ContentObjectType("NormalIntensityBlending", "NormalIntensityBlending", new ContentClass("NormalIntensityBlending", "Normal", "The normal blend method.", IntensityBlendMethod.Class, null, null));
    }
}
