namespace Torverex.Content.Model
{
    /// <summary>
    /// A cue: a section of a sequence that plays one after the other; a cue with a stop position
    /// holds the sequence at its end until the next cue is called.
    /// </summary>
    public static class SequenceCue
    {
        private static readonly EnumPropertyType<SequenceFadeMode> SequenceFadeModeType = new EnumPropertyType<SequenceFadeMode>("SequenceFadeMode");

        public static readonly TimePropertyDescriptor PropertyLength = new TimePropertyDescriptor("Length", "Length", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 10000000L, "The length of the cue in microseconds.");

        public static readonly BoolPropertyDescriptor PropertyIsSkipStopPosition = new BoolPropertyDescriptor("IsSkipStopPosition", "Continue At End", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, "Whether the sequence goes on into the next cue at the end of this one instead of holding.");

        public static readonly BoolPropertyDescriptor PropertyUseSequenceFadeTimes = new BoolPropertyDescriptor("UseSequenceFadeTimes", "Use Sequence Fade Times", ContentObjectPropertyAccess.InspectableForReadingAndWriting, true, "Whether the sequence's fade times apply instead of the cue's.");

        public static readonly TimePropertyDescriptor PropertyFadeInTime = new TimePropertyDescriptor("FadeInTime", "Fade In Time", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0L, "The fade-in time of the cue in microseconds.");

        public static readonly TimePropertyDescriptor PropertyFadeOutTime = new TimePropertyDescriptor("FadeOutTime", "Fade Out Time", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0L, "The fade-out time of the cue in microseconds.");

        public static readonly EnumPropertyDescriptor<SequenceFadeMode> PropertySkipFadeOutMode = new EnumPropertyDescriptor<SequenceFadeMode>("SkipFadeOutMode", "Skip Fade Out Mode", ContentObjectPropertyAccess.InspectableForReadingAndWriting,
            SequenceFadeModeType, SequenceFadeMode.FadeOut, "How the cue is left when the next cue is called before its end.");

        public static readonly ContentClass Class = new ContentClass("SequenceCue", "Cue", "A section of a sequence.",
            new ContentObjectPropertyDescriptor[] { PropertyLength, PropertyIsSkipStopPosition, PropertyUseSequenceFadeTimes, PropertyFadeInTime, PropertyFadeOutTime, PropertySkipFadeOutMode }, null);

        /// <summary>
        /// The type is named as the scripting API names its wrapper of cues.
        /// </summary>
        public static readonly ContentObjectType Type = new ContentObjectType("Cue", "Cue", Class);
    }
}
