using Torverex.Content.Model;

namespace Torverex.Content.Model.IntensityEffects.Effects
{
    /// <summary>
    /// A blended intensity effect.
    /// </summary>
    public static class BlendedIntensityEffect
    {
        public static readonly ContentClass Class = new ContentClass("BlendedIntensityEffect", "BlendedIntensityEffect", "A blended intensity effect.", BlendedEffect.Class, null, null);

        public static readonly ContentClass Class1D = new ContentClass("Blended1DIntensityEffect", "Blended1DIntensityEffect", "A blended intensity effect.", Class, null, null);

        public static readonly ContentObjectType Type1D = new ContentObjectType("Blended1DIntensityEffect", "Blended1DIntensityEffect", Class1D);

        public static readonly ContentClass Class2D = new ContentClass("Blended2DIntensityEffect", "Blended2DIntensityEffect", "A blended intensity effect.", Class, null, null);

        public static readonly ContentObjectType Type2D = new ContentObjectType("Blended2DIntensityEffect", "Blended2DIntensityEffect", Class2D);

        public static readonly ContentClass Class3D = new ContentClass("Blended3DIntensityEffect", "Blended3DIntensityEffect", "A blended intensity effect.", Class, null, null);

        public static readonly ContentObjectType Type3D = new ContentObjectType("Blended3DIntensityEffect", "Blended3DIntensityEffect", Class3D);
    }
}
