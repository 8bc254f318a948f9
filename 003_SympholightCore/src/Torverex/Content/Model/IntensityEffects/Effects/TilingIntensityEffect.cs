/*
 * Declares static metadata for an intensity effect that tiles another effect: a content class
 * under RenderEffect.Class with a referenced effect plus column and row counts, and a content
 * object type bound to it.
 */
using Torverex.Content.Model;

namespace Torverex.Content.Model.IntensityEffects.Effects
{
    /// <summary>
    /// An intensity effect tiling another.
    /// </summary>
    public static class TilingIntensityEffect
    {
        /// <summary>
        /// Columns and Rows both default to 0 and MappedEffect to null, so a new instance names no
        /// effect and no grid size until edited.
        /// </summary>
        public static readonly ContentClass Class = new ContentClass("TilingIntensityEffect", "TilingIntensityEffect", "An intensity effect tiling another.", RenderEffect.Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("MappedEffect", "MappedEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new IntPropertyDescriptor("Columns", "Columns", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0, null),
                new IntPropertyDescriptor("Rows", "Rows", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0, null)
            }, null);

        /// <summary>
        /// Reads Class during static initialization, so keep it below that field.
        /// </summary>
        public static readonly ContentObjectType Type = new ContentObjectType("TilingIntensityEffect", "TilingIntensityEffect", Class);
    }
}
