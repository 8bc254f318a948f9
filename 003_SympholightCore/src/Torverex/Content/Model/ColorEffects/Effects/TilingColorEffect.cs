using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorEffects.Effects
{
    /// <summary>
    /// A colour effect tiling another.
    /// </summary>
    public static class TilingColorEffect
    {
        public static readonly ContentClass Class = new ContentClass("TilingColorEffect", "TilingColorEffect", "A colour effect tiling another.", RenderEffect.Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("MappedEffect", "MappedEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new IntPropertyDescriptor("Columns", "Columns", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0, null),
                new IntPropertyDescriptor("Rows", "Rows", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0, null)
            }, null);

        public static readonly ContentObjectType Type = new ContentObjectType("TilingColorEffect", "TilingColorEffect", Class);
    }
}
