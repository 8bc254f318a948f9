using Torverex.Content.Model;

namespace Torverex.Content.Model.IntensityEffects.Effects
{
    /// <summary>
    /// A text running through a 2D intensity effect.
    /// </summary>
    public static class RunningTextEffect
    {
        public static readonly DoublePropertyDescriptor PropertySize = new DoublePropertyDescriptor("Size", "Size", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null);

        public static readonly ContentClass Class = new ContentClass("ScrollTextEffect", "ScrollTextEffect", "A text running through a 2D intensity effect.", RenderEffect.Class, new ContentObjectPropertyDescriptor[]
            {
                new DoublePropertyDescriptor("Velocity", "Velocity", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null),
                new DoublePropertyDescriptor("ChainPaddingFactor", "ChainPaddingFactor", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null),
                new StringPropertyDescriptor("Text", "Text", ContentObjectPropertyAccess.InspectableForReadingAndWriting, null, null),
                new StringPropertyDescriptor("Font", "Font", ContentObjectPropertyAccess.InspectableForReadingAndWriting, null, null),
                new IntPropertyDescriptor("Resolution", "Resolution", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0, null),
                new EnumPropertyDescriptor<Torverex.Content.Model.IntensityEffects.Effects.RunningTextRenderModes>("Mode", "Mode", ContentObjectPropertyAccess.InspectableForReadingAndWriting, new EnumPropertyType<Torverex.Content.Model.IntensityEffects.Effects.RunningTextRenderModes>("RunningTextRenderModes"), default(Torverex.Content.Model.IntensityEffects.Effects.RunningTextRenderModes), null),
                PropertySize,
                new DoublePropertyDescriptor("Height", "Height", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null),
                new EnumPropertyDescriptor<Torverex.Content.Model.IntensityEffects.Effects.RunningTextAlignment>("Alignment", "Alignment", ContentObjectPropertyAccess.InspectableForReadingAndWriting, new EnumPropertyType<Torverex.Content.Model.IntensityEffects.Effects.RunningTextAlignment>("RunningTextAlignment"), default(Torverex.Content.Model.IntensityEffects.Effects.RunningTextAlignment), null),
                new BoolPropertyDescriptor("AntiAlias", "AntiAlias", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, null),
                new IntPropertyDescriptor("Sharpness", "Sharpness", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0, null)
            }, null);

        public static readonly ContentObjectType Type = new ContentObjectType("ScrollTextEffect", "ScrollTextEffect", Class);
    }
}
