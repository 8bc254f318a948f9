/*
 * Declares static metadata for a particle colour effect: a content class under RenderEffect.Class
 * with a single collection-valued property, plus the content object type bound to that class.
 */
using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorEffects.Effects
{
    /// <summary>
    /// A colour effect of particles.
    /// </summary>
    public static class ParticleEffect
    {
        /// <summary>
        /// Colors holds a CollectionPropertyValue of ProPhotoColor, registered under the type name
        /// CollectionPropertyValueProPhotoColor; its default is that type's default value, not a
        /// preset list of colours.
        /// </summary>
        public static readonly ContentClass Class = new ContentClass("ParticleEffect", "ParticleEffect", "A colour effect of particles.", RenderEffect.Class, new ContentObjectPropertyDescriptor[]
            {
                new ContentObjectPropertyDescriptor<Torverex.Content.Model.CollectionPropertyValue<Torverex.Scripting.Compatibility.ProPhotoColor>, Torverex.Content.Model.CollectionPropertyValue<Torverex.Scripting.Compatibility.ProPhotoColor>>("Colors", "Colors", ContentObjectPropertyAccess.InspectableForReadingAndWriting, new ValueTypePropertyType<Torverex.Content.Model.CollectionPropertyValue<Torverex.Scripting.Compatibility.ProPhotoColor>>("CollectionPropertyValueProPhotoColor"), default(Torverex.Content.Model.CollectionPropertyValue<Torverex.Scripting.Compatibility.ProPhotoColor>), null)
            }, null);

        /// <summary>
        /// Stays below Class because static initializers run in text order.
        /// </summary>
        public static readonly ContentObjectType Type = new ContentObjectType("ParticleEffect", "ParticleEffect", Class);
    }
}
