using Torverex.Content.Model;

namespace Torverex.Content.Model.IntensityEffects.Effects
{
    /// <summary>
    /// An intensity effect of white noise.
    /// </summary>
    public static class WhiteNoiseEffect
    {
        public static readonly ContentClass Class = new ContentClass("WhiteNoiseEffect", "WhiteNoiseEffect", "An intensity effect of white noise.", RenderEffect.Class, null, null);

        public static readonly ContentClass Class1D = new ContentClass("WhiteNoise1DEffect", "WhiteNoise1DEffect", "An intensity effect of white noise.", Class, null, null);

        public static readonly ContentObjectType Type1D = new ContentObjectType("WhiteNoise1DEffect", "WhiteNoise1DEffect", Class1D);

        public static readonly ContentClass Class2D = new ContentClass("WhiteNoise2DEffect", "WhiteNoise2DEffect", "An intensity effect of white noise.", Class, null, null);

        public static readonly ContentObjectType Type2D = new ContentObjectType("WhiteNoise2DEffect", "WhiteNoise2DEffect", Class2D);

        public static readonly ContentClass Class3D = new ContentClass("WhiteNoise3DEffect", "WhiteNoise3DEffect", "An intensity effect of white noise.", Class, null, null);

        public static readonly ContentObjectType Type3D = new ContentObjectType("WhiteNoise3DEffect", "WhiteNoise3DEffect", Class3D);
    }
}
