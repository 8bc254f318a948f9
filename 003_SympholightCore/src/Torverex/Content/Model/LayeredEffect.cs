namespace Torverex.Content.Model
{
    /// <summary>
    /// The class of effects made of layers.
    /// </summary>
    public static class LayeredEffect
    {
        public static readonly ContentClass Class = new ContentClass("LayeredEffect", "Layered Effect", "An effect made of layers.", RenderEffect.Class, null, null);

        /// <summary>
        /// The identifiers of the layers and background effect properties every layered effect
        /// class (colour, intensity, RGBW; 1D, 2D, 3D) declares.
        /// </summary>
        public const string PropertyNameLayers = "Layers";

        public const string PropertyNameBackground = "BackgroundEffect";

        /// <summary>
        /// Found on a layered effect by its identifier, like the classes' own descriptors.
        /// </summary>
        public static readonly BoolPropertyDescriptor PropertyIsBackgroundEnabled = new BoolPropertyDescriptor("IsBackgroundEnabled", "IsBackgroundEnabled", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, null);
    }
}
