/*
 * Builds a small hierarchy of content classes for a two-colour fade: a base class under
 * RenderEffect.Class, then 1D, 2D and 3D classes that each name the base as parent, each paired
 * with its own content object type. Every class declares the same Colors and CyclesPerSecond
 * properties with the same defaults. Static initializers run in text order, so the base must
 * precede the variants and each class must precede its type.
 */
using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorEffects.Effects
{
    /// <summary>
    /// A colour effect fading between two colours.
    /// </summary>
    public static class SolidColorFadeEffect
    {
        /// <summary>
        /// No content object type is created for this base class here; it serves as the shared
        /// parent that Class1D, Class2D and Class3D pass in place of RenderEffect.Class.
        /// </summary>
        public static readonly ContentClass Class = new ContentClass("SolidColorFadeEffect", "SolidColorFadeEffect", "A colour effect fading between two colours.", RenderEffect.Class, new ContentObjectPropertyDescriptor[]
            {
                new ProPhotoGradientPropertyDescriptor("Colors", "Colors", ContentObjectPropertyAccess.InspectableForReadingAndWriting, Torverex.Scripting.Compatibility.ProPhotoGradient.GrayGradient, null),
                new DoublePropertyDescriptor("CyclesPerSecond", "CyclesPerSecond", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null)
            }, null);

        /// <summary>
        /// Shares both name strings with Class itself, whereas the 2D and 3D variants append a
        /// suffix; its descriptors repeat the base's Colors and CyclesPerSecond with identical
        /// defaults.
        /// </summary>
        public static readonly ContentClass Class1D = new ContentClass("SolidColorFadeEffect", "SolidColorFadeEffect", "A colour effect fading between two colours.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ProPhotoGradientPropertyDescriptor("Colors", "Colors", ContentObjectPropertyAccess.InspectableForReadingAndWriting, Torverex.Scripting.Compatibility.ProPhotoGradient.GrayGradient, null),
                new DoublePropertyDescriptor("CyclesPerSecond", "CyclesPerSecond", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null)
            }, null);

        /// <summary>
        /// Uses the unsuffixed name, so its type name matches the names of both Class and Class1D.
        /// </summary>
        public static readonly ContentObjectType Type1D = new ContentObjectType("SolidColorFadeEffect", "SolidColorFadeEffect", Class1D);

        /// <summary>
        /// Needs Class assigned first; placed above it, this parent argument would be null.
        /// </summary>
        public static readonly ContentClass Class2D = new ContentClass("SolidColorFadeEffect2D", "SolidColorFadeEffect2D", "A colour effect fading between two colours.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ProPhotoGradientPropertyDescriptor("Colors", "Colors", ContentObjectPropertyAccess.InspectableForReadingAndWriting, Torverex.Scripting.Compatibility.ProPhotoGradient.GrayGradient, null),
                new DoublePropertyDescriptor("CyclesPerSecond", "CyclesPerSecond", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null)
            }, null);

        /// <summary>
        /// Bound to Class2D, so it must follow that field.
        /// </summary>
        public static readonly ContentObjectType Type2D = new ContentObjectType("SolidColorFadeEffect2D", "SolidColorFadeEffect2D", Class2D);

        /// <summary>
        /// Same layout as Class2D, differing only in its 3D-suffixed names.
        /// </summary>
        public static readonly ContentClass Class3D = new ContentClass("SolidColorFadeEffect3D", "SolidColorFadeEffect3D", "A colour effect fading between two colours.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ProPhotoGradientPropertyDescriptor("Colors", "Colors", ContentObjectPropertyAccess.InspectableForReadingAndWriting, Torverex.Scripting.Compatibility.ProPhotoGradient.GrayGradient, null),
                new DoublePropertyDescriptor("CyclesPerSecond", "CyclesPerSecond", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null)
            }, null);

        /// <summary>
        /// Comes last, since it reads Class3D.
        /// </summary>
        public static readonly ContentObjectType Type3D = new ContentObjectType("SolidColorFadeEffect3D", "SolidColorFadeEffect3D", Class3D);
    }
}
