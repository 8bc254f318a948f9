namespace Torverex.Content.Model
{
    /// <summary>
    /// The class of effects blended over the output below them: the effect, the blend method and
    /// the opacity.
    /// </summary>
    public static class BlendedEffect
    {
        public const string PropertyNameEffect = "Effect";

        public const string PropertyNameBlendmode = "BlendMode";

        public static readonly ObjectRefPropertyDescriptor PropertyEffect = new ObjectRefPropertyDescriptor(PropertyNameEffect, "Effect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, Effect.Class, "The blended effect.");

        public static readonly ObjectRefPropertyDescriptor PropertyBlendMode = new ObjectRefPropertyDescriptor(PropertyNameBlendmode, "Blend Mode", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, "How the effect is blended.");

        public static readonly FloatPropertyDescriptor PropertyOpacity = new FloatPropertyDescriptor("Opacity", "Opacity", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 1f, "The opacity of the blended effect.");

        public static readonly ContentClass Class = new ContentClass("BlendedEffect", "Blended Effect", "An effect blended over the output below it.", TransformEffect.Class,
            new ContentObjectPropertyDescriptor[] { PropertyEffect, PropertyBlendMode, PropertyOpacity }, null);
    }
}
