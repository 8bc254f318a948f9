/*
 * Declares static metadata for a gradient-driven colour effect: a content class under
 * RenderEffect.Class carrying four read-write inspectable properties, and a content object type
 * that points at that class.
 */
using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorEffects.Effects
{
    /// <summary>
    /// A colour effect following a gradient.
    /// </summary>
    public static class ColorGradientEffect
    {
        /// <summary>
        /// Gradient starts as ProPhotoGradient.GrayGradient, GradientWidth and CyclesPerSecond both
        /// start at 0.0, and InvertDirection starts false, so a fresh instance has a gray gradient
        /// with zero width and zero cycle rate until edited.
        /// </summary>
        public static readonly ContentClass Class = new ContentClass("ColorGradientEffect", "ColorGradientEffect", "A colour effect following a gradient.", RenderEffect.Class, new ContentObjectPropertyDescriptor[]
            {
                new ProPhotoGradientPropertyDescriptor("Gradient", "Gradient", ContentObjectPropertyAccess.InspectableForReadingAndWriting, Torverex.Scripting.Compatibility.ProPhotoGradient.GrayGradient, null),
                new DoublePropertyDescriptor("GradientWidth", "GradientWidth", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null),
                new DoublePropertyDescriptor("CyclesPerSecond", "CyclesPerSecond", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null),
                new BoolPropertyDescriptor("InvertDirection", "InvertDirection", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, null)
            }, null);

        /// <summary>
        /// Relies on Class already being assigned; static fields initialize in declaration order,
        /// so this line must remain below it.
        /// </summary>
        public static readonly ContentObjectType Type = new ContentObjectType("ColorGradientEffect", "ColorGradientEffect", Class);
    }
}
