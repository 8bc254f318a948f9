namespace Torverex.Content.Model
{
    /// <summary>
    /// The class of effects made of layers.
    /// </summary>
    public static class LayeredEffect
    {
        public const string PropertyNameBackground = "Background";

        /// <summary>
        /// The effect the layers are laid over.
        /// </summary>
        public static readonly ObjectRefPropertyDescriptor PropertyBackground = new ObjectRefPropertyDescriptor(PropertyNameBackground, "Background", ContentObjectPropertyAccess.InspectableForReadingAndWriting, RenderEffect.Class, "The effect the layers are laid over.");

        public static readonly ContentClass Class = new ContentClass("LayeredEffect", "Layered Effect", "An effect made of layers.", RenderEffect.Class, new ContentObjectPropertyDescriptor[] { PropertyBackground }, null);
    }
}
