using Torverex.Content.Model;

namespace Torverex.Content.Model.IntensityEffects.Effects
{
    /// <summary>
    /// An intensity effect following a mathematical function.
    /// </summary>
    public static class TrigonometricIntensityEffect
    {
        public static readonly ContentClass Class = new ContentClass("IntensityFunctionEffect", "IntensityFunctionEffect", "An intensity effect following a mathematical function.", RenderEffect.Class, new ContentObjectPropertyDescriptor[]
            {
                new EnumPropertyDescriptor<Torverex.Content.Model.IntensityEffects.Effects.MathEffectFunctionKind>("Function", "Function", ContentObjectPropertyAccess.InspectableForReadingAndWriting, new EnumPropertyType<Torverex.Content.Model.IntensityEffects.Effects.MathEffectFunctionKind>("MathEffectFunctionKind"), default(Torverex.Content.Model.IntensityEffects.Effects.MathEffectFunctionKind), null),
                new DoublePropertyDescriptor("Amplitude", "Amplitude", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null),
                new DoublePropertyDescriptor("Offset", "Offset", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null),
                new DoublePropertyDescriptor("Frequency", "Frequency", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null),
                new DoublePropertyDescriptor("Phase", "Phase", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null),
                new DoublePropertyDescriptor("Speed", "Speed", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null)
            }, null);

        public static readonly ContentObjectType Type = new ContentObjectType("IntensityFunctionEffect", "IntensityFunctionEffect", Class);
    }
}
