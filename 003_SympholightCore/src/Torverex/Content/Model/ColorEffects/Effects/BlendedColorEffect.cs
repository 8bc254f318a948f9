using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorEffects.Effects
{
    /// <summary>
    /// A blended colour effect.
    /// </summary>
    public static class BlendedColorEffect
    {
        public static readonly ContentClass Class = new ContentClass("BlendedColorEffect", "BlendedColorEffect", "A blended colour effect.", BlendedEffect.Class, null, null);

        public static readonly ContentClass Class1D = new ContentClass("Blended1DColorEffect", "Blended1DColorEffect", "A blended colour effect.", Class, null, null);

        public static readonly ContentObjectType Type1D = new ContentObjectType("Blended1DColorEffect", "Blended1DColorEffect", Class1D);

        public static readonly ContentClass Class2D = new ContentClass("Blended2DColorEffect", "Blended2DColorEffect", "A blended colour effect.", Class, null, null);

        public static readonly ContentObjectType Type2D = new ContentObjectType("Blended2DColorEffect", "Blended2DColorEffect", Class2D);

        public static readonly ContentClass Class3D = new ContentClass("Blended3DColorEffect", "Blended3DColorEffect", "A blended colour effect.", Class, null, null);

        public static readonly ContentObjectType Type3D = new ContentObjectType("Blended3DColorEffect", "Blended3DColorEffect", Class3D);
    }
}
