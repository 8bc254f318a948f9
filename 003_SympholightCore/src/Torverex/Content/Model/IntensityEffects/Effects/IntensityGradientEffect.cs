using Torverex.Content.Model;

namespace Torverex.Content.Model.IntensityEffects.Effects
{
    /// <summary>
    /// An intensity effect following a gradient.
    /// </summary>
    public static class IntensityGradientEffect
    {
        public static readonly ContentClass Class = new ContentClass("IntensityGradientEffect", "IntensityGradientEffect", "An intensity effect following a gradient.", RenderEffect.Class, new ContentObjectPropertyDescriptor[]
            {
                new ContentObjectPropertyDescriptor<Torverex.Scripting.Compatibility.IntensityGradient, Torverex.Scripting.Compatibility.IntensityGradient>("IntensityGradient", "IntensityGradient", ContentObjectPropertyAccess.InspectableForReadingAndWriting, new ValueTypePropertyType<Torverex.Scripting.Compatibility.IntensityGradient>("IntensityGradient"), default(Torverex.Scripting.Compatibility.IntensityGradient), null),
                new DoublePropertyDescriptor("GradientWidth", "GradientWidth", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null),
                new DoublePropertyDescriptor("CyclesPerSecond", "CyclesPerSecond", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null),
                new BoolPropertyDescriptor("InvertDirection", "InvertDirection", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, null)
            }, null);

        public static readonly ContentObjectType Type = new ContentObjectType("IntensityGradientEffect", "IntensityGradientEffect", Class);
    }
}
