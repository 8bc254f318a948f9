using Torverex.Content.Model;

namespace Torverex.Content.Model.IntensityEffects.Effects
{
    /// <summary>
    /// An intensity effect giving all channels one value.
    /// </summary>
    public static class SolidIntensityEffect
    {
        public static readonly ContentClass Class = new ContentClass("SolidChannelValueEffect", "SolidChannelValueEffect", "An intensity effect giving all channels one value.", RenderEffect.Class, null, null);

        public static readonly ContentClass Class1D = new ContentClass("Solid1DIntensityEffect", "Solid1DIntensityEffect", "An intensity effect giving all channels one value.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ContentObjectPropertyDescriptor<Torverex.Scripting.Compatibility.HdrIntensity, Torverex.Scripting.Compatibility.HdrIntensity>("Value", "Value", ContentObjectPropertyAccess.InspectableForReadingAndWriting, HdrIntensityProperty.Type, default(Torverex.Scripting.Compatibility.HdrIntensity), null)
            }, null);

        public static readonly ContentObjectType Type1D = new ContentObjectType("Solid1DIntensityEffect", "Solid1DIntensityEffect", Class1D);

        public static readonly ContentClass Class2D = new ContentClass("Solid2DIntensityEffect", "Solid2DIntensityEffect", "An intensity effect giving all channels one value.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ContentObjectPropertyDescriptor<Torverex.Scripting.Compatibility.HdrIntensity, Torverex.Scripting.Compatibility.HdrIntensity>("Value", "Value", ContentObjectPropertyAccess.InspectableForReadingAndWriting, HdrIntensityProperty.Type, default(Torverex.Scripting.Compatibility.HdrIntensity), null)
            }, null);

        public static readonly ContentObjectType Type2D = new ContentObjectType("Solid2DIntensityEffect", "Solid2DIntensityEffect", Class2D);

        public static readonly ContentClass Class3D = new ContentClass("Solid3DIntensityEffect", "Solid3DIntensityEffect", "An intensity effect giving all channels one value.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ContentObjectPropertyDescriptor<Torverex.Scripting.Compatibility.HdrIntensity, Torverex.Scripting.Compatibility.HdrIntensity>("Value", "Value", ContentObjectPropertyAccess.InspectableForReadingAndWriting, HdrIntensityProperty.Type, default(Torverex.Scripting.Compatibility.HdrIntensity), null)
            }, null);

        public static readonly ContentObjectType Type3D = new ContentObjectType("Solid3DIntensityEffect", "Solid3DIntensityEffect", Class3D);
    }
}
