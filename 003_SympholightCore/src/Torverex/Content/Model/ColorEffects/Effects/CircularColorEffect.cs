/*
 * Declares static metadata for a circular colour effect: a content class registered under
 * RenderEffect.Class with three read-write inspectable properties, and a content object type bound
 * to that class.
 */
using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorEffects.Effects
{
    /// <summary>
    /// A circular colour effect.
    /// </summary>
    public static class CircularColorEffect
    {
        /// <summary>
        /// RadialEffect passes BaseContentClass.Class as its class argument and null as its default
        /// reference; FillExterior starts false, and Ratio starts at default(RatioUsages), the enum
        /// value backed by zero.
        /// </summary>
        public static readonly ContentClass Class = new ContentClass("CircularColorEffect", "CircularColorEffect", "A circular colour effect.", RenderEffect.Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("RadialEffect", "RadialEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new BoolPropertyDescriptor("FillExterior", "FillExterior", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, null),
                new EnumPropertyDescriptor<Torverex.Content.Model.PositionMappedEffects.RatioUsages>("Ratio", "Ratio", ContentObjectPropertyAccess.InspectableForReadingAndWriting, new EnumPropertyType<Torverex.Content.Model.PositionMappedEffects.RatioUsages>("RatioUsages"), default(Torverex.Content.Model.PositionMappedEffects.RatioUsages), null)
            }, null);

        /// <summary>
        /// Must stay below Class, because static initializers run in text order and moving this
        /// line above would bind the type to null.
        /// </summary>
        public static readonly ContentObjectType Type = new ContentObjectType("CircularColorEffect", "CircularColorEffect", Class);
    }
}
