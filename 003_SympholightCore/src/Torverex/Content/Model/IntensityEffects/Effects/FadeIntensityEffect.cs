using Torverex.Content.Model;

namespace Torverex.Content.Model.IntensityEffects.Effects
{
    /// <summary>
    /// An intensity effect fading between two values.
    /// </summary>
    public static class FadeIntensityEffect
    {
        public static readonly ContentClass Class = new ContentClass("FadeIntensityEffect", "FadeIntensityEffect", "An intensity effect fading between two values.", RenderEffect.Class, null, null);

        public static readonly ContentClass Class1D = new ContentClass("FadeIntensity1DEffect", "FadeIntensity1DEffect", "An intensity effect fading between two values.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ContentObjectPropertyDescriptor<Torverex.Scripting.Compatibility.HdrIntensity, Torverex.Scripting.Compatibility.HdrIntensity>("StartIntensity", "StartIntensity", ContentObjectPropertyAccess.InspectableForReadingAndWriting, HdrIntensityProperty.Type, default(Torverex.Scripting.Compatibility.HdrIntensity), null),
                new ContentObjectPropertyDescriptor<Torverex.Scripting.Compatibility.HdrIntensity, Torverex.Scripting.Compatibility.HdrIntensity>("StopIntensity", "StopIntensity", ContentObjectPropertyAccess.InspectableForReadingAndWriting, HdrIntensityProperty.Type, default(Torverex.Scripting.Compatibility.HdrIntensity), null)
            }, null);

        public static readonly ContentObjectType Type1D = new ContentObjectType("FadeIntensity1DEffect", "FadeIntensity1DEffect", Class1D);

        public static readonly ContentClass Class2D = new ContentClass("FadeIntensity2DEffect", "FadeIntensity2DEffect", "An intensity effect fading between two values.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ContentObjectPropertyDescriptor<Torverex.Scripting.Compatibility.HdrIntensity, Torverex.Scripting.Compatibility.HdrIntensity>("StartIntensity", "StartIntensity", ContentObjectPropertyAccess.InspectableForReadingAndWriting, HdrIntensityProperty.Type, default(Torverex.Scripting.Compatibility.HdrIntensity), null),
                new ContentObjectPropertyDescriptor<Torverex.Scripting.Compatibility.HdrIntensity, Torverex.Scripting.Compatibility.HdrIntensity>("StopIntensity", "StopIntensity", ContentObjectPropertyAccess.InspectableForReadingAndWriting, HdrIntensityProperty.Type, default(Torverex.Scripting.Compatibility.HdrIntensity), null)
            }, null);

        public static readonly ContentObjectType Type2D = new ContentObjectType("FadeIntensity2DEffect", "FadeIntensity2DEffect", Class2D);

        public static readonly ContentClass Class3D = new ContentClass("FadeIntensity3DEffect", "FadeIntensity3DEffect", "An intensity effect fading between two values.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ContentObjectPropertyDescriptor<Torverex.Scripting.Compatibility.HdrIntensity, Torverex.Scripting.Compatibility.HdrIntensity>("StartIntensity", "StartIntensity", ContentObjectPropertyAccess.InspectableForReadingAndWriting, HdrIntensityProperty.Type, default(Torverex.Scripting.Compatibility.HdrIntensity), null),
                new ContentObjectPropertyDescriptor<Torverex.Scripting.Compatibility.HdrIntensity, Torverex.Scripting.Compatibility.HdrIntensity>("StopIntensity", "StopIntensity", ContentObjectPropertyAccess.InspectableForReadingAndWriting, HdrIntensityProperty.Type, default(Torverex.Scripting.Compatibility.HdrIntensity), null)
            }, null);

        public static readonly ContentObjectType Type3D = new ContentObjectType("FadeIntensity3DEffect", "FadeIntensity3DEffect", Class3D);
    }
}
