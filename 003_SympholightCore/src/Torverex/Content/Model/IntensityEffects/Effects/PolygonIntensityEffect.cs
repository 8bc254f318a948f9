/*
 * Declares static metadata for a polygon-shaped intensity effect: a content class under
 * RenderEffect.Class with five read-write inspectable properties, and a content object type that
 * wraps that class.
 */
using Torverex.Content.Model;

namespace Torverex.Content.Model.IntensityEffects.Effects
{
    /// <summary>
    /// A polygon intensity effect.
    /// </summary>
    public static class PolygonIntensityEffect
    {
        /// <summary>
        /// Sides starts at 0, Rotation at 0.0 and FillExterior false; MappedEffect passes
        /// BaseContentClass.Class with a null default, and Ratio uses a generic descriptor typed as
        /// PositionMappedEffectsRatioUsages, whereas CircularColorEffect declares the same enum
        /// through EnumPropertyDescriptor named RatioUsages.
        /// </summary>
        public static readonly ContentClass Class = new ContentClass("PolygonIntensityEffect", "PolygonIntensityEffect", "A polygon intensity effect.", RenderEffect.Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("MappedEffect", "MappedEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new IntPropertyDescriptor("Sides", "Sides", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0, null),
                new DoublePropertyDescriptor("Rotation", "Rotation", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null),
                new BoolPropertyDescriptor("FillExterior", "FillExterior", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, null),
                new ContentObjectPropertyDescriptor<PositionMappedEffects.RatioUsages, PositionMappedEffects.RatioUsages>("Ratio", "Ratio", ContentObjectPropertyAccess.InspectableForReadingAndWriting, new ValueTypePropertyType<PositionMappedEffects.RatioUsages>("PositionMappedEffectsRatioUsages"), default(PositionMappedEffects.RatioUsages), null)
            }, null);

        /// <summary>
        /// Reads Class, so it must stay below it.
        /// </summary>
        public static readonly ContentObjectType Type = new ContentObjectType("PolygonIntensityEffect", "PolygonIntensityEffect", Class);
    }
}
