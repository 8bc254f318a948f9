using Torverex.Content.Model;

namespace Torverex.Content.Model.RgbwEffects.Effects
{
    /// <summary>
    /// A blended RGBW effect.
    /// </summary>
    public static class BlendedRgbwEffect
    {
        public static readonly ContentClass Class = new ContentClass("BlendedRGBWEffect", "BlendedRGBWEffect", "A blended RGBW effect.", BlendedEffect.Class, null, null);

        public static readonly ContentClass Class1D = new ContentClass("Blended1DRGBWEffect", "Blended1DRGBWEffect", "A blended RGBW effect.", Class, null, null);

        public static readonly ContentObjectType Type1D = new ContentObjectType("Blended1DRGBWEffect", "Blended1DRGBWEffect", Class1D);

        public static readonly ContentClass Class2D = new ContentClass("Blended2DRGBWEffect", "Blended2DRGBWEffect", "A blended RGBW effect.", Class, null, null);

        public static readonly ContentObjectType Type2D = new ContentObjectType("Blended2DRGBWEffect", "Blended2DRGBWEffect", Class2D);

        public static readonly ContentClass Class3D = new ContentClass("Blended3DRGBWEffect", "Blended3DRGBWEffect", "A blended RGBW effect.", Class, null, null);

        public static readonly ContentObjectType Type3D = new ContentObjectType("Blended3DRGBWEffect", "Blended3DRGBWEffect", Class3D);
    }
}
