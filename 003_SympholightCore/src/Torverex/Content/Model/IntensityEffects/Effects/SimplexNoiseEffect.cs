using Torverex.Content.Model;

namespace Torverex.Content.Model.IntensityEffects.Effects
{
    /// <summary>
    /// An intensity effect of simplex noise.
    /// </summary>
    public static class SimplexNoiseEffect
    {
        public static readonly ContentClass Class = new ContentClass("SimplexNoiseEffect", "SimplexNoiseEffect", "An intensity effect of simplex noise.", RenderEffect.Class, new ContentObjectPropertyDescriptor[]
            {
                new DoublePropertyDescriptor("Frequency", "Frequency", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null),
                new DoublePropertyDescriptor("Amplitude", "Amplitude", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null),
                new DoublePropertyDescriptor("Persistence", "Persistence", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null),
                new IntPropertyDescriptor("Octaves", "Octaves", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0, null),
                new DoublePropertyDescriptor("Lacunarity", "Lacunarity", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null),
                new FloatPropertyDescriptor("Offset", "Offset", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0f, null),
                new DoublePropertyDescriptor("Speed", "Speed", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null)
            }, null);

        public static readonly ContentObjectType Type = new ContentObjectType("SimplexNoiseEffect", "SimplexNoiseEffect", Class);
    }
}
