namespace Torverex.Content.Model
{
    /// <summary>
    /// An item placed on the timeline of a sequence.
    /// </summary>
    public static class SequenceItem
    {
        public static readonly TimePropertyDescriptor PropertyStart = new TimePropertyDescriptor("Start", "Start", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0L, "Where the item starts in the sequence, in microseconds.");

        public static readonly TimePropertyDescriptor PropertyLength = new TimePropertyDescriptor("Length", "Length", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0L, "The length of the item in microseconds.");

        public static readonly TimePropertyDescriptor PropertyOffset = new TimePropertyDescriptor("Offset", "Offset", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0L, "Where the item's content starts, in microseconds.");

        public static readonly BoolPropertyDescriptor PropertyIsEnabled = new BoolPropertyDescriptor("IsEnabled", "Enabled", ContentObjectPropertyAccess.InspectableForReadingAndWriting, true, "Whether the item plays.");

        public static readonly ObjectRefPropertyDescriptor PropertyFadeInConfiguration = new ObjectRefPropertyDescriptor("FadeInConfiguration", "Fade In",
            ContentObjectPropertyAccess.DesignTimeRead | ContentObjectPropertyAccess.DesignTimeWrite | ContentObjectPropertyAccess.RuntimeRead, FadeConfiguration.Class, "How the item fades in.");

        public static readonly ObjectRefPropertyDescriptor PropertyFadeOutConfiguration = new ObjectRefPropertyDescriptor("FadeOutConfiguration", "Fade Out",
            ContentObjectPropertyAccess.DesignTimeRead | ContentObjectPropertyAccess.DesignTimeWrite | ContentObjectPropertyAccess.RuntimeRead, FadeConfiguration.Class, "How the item fades out.");

        public static readonly ContentClass Class = new ContentClass("SequenceItem", "Sequence Item", "An item on the timeline of a sequence.", PropertyAnimator.Class,
            new ContentObjectPropertyDescriptor[] { PropertyStart, PropertyLength, PropertyOffset, PropertyIsEnabled, PropertyFadeInConfiguration, PropertyFadeOutConfiguration }, null);

        public static readonly ContentObjectType Type = new ContentObjectType(Class.DisplayName, Class.Identifier, Class);
    }
}
