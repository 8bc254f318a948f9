namespace Torverex.Content.Model
{
    /// <summary>
    /// The class of the layers of a layered effect; a layer runs for a while within its effect,
    /// as an item does within its sequence.
    /// </summary>
    public static class EffectLayer
    {
        public static readonly TimePropertyDescriptor PropertyStart = new TimePropertyDescriptor("Start", "Start", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0L, "Where the layer starts in its effect, in microseconds.");

        public static readonly TimePropertyDescriptor PropertyLength = new TimePropertyDescriptor("Length", "Length", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0L, "The length of the layer in microseconds.");

        /// <summary>
        /// Cleared while the layer's track is muted, or another track of its effect plays solo.
        /// </summary>
        public static readonly BoolPropertyDescriptor PropertyIsEnabled = new BoolPropertyDescriptor("IsEnabled", "Enabled", ContentObjectPropertyAccess.InspectableForReadingAndWriting, true, "Whether the layer plays.");

        /// <summary>
        /// The effect the layer plays; found on a layer by its identifier, like the layer
        /// classes' own descriptors.
        /// </summary>
        public static readonly ObjectRefPropertyDescriptor PropertyEffect = new ObjectRefPropertyDescriptor("Effect", "Effect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, "The effect the layer plays.");

        public static readonly ContentClass Class = new ContentClass("EffectLayer", "Effect Layer", "A layer of a layered effect.", PropertyAnimator.Class,
            new ContentObjectPropertyDescriptor[] { PropertyStart, PropertyLength, PropertyIsEnabled }, null);
    }
}
