namespace Torverex.Content.Model
{
    /// <summary>
    /// A sequence: a timeline of items, divided into cues, that plays, pauses and stops. Sequences
    /// of one mutex group play one at a time.
    /// </summary>
    public static class Sequence
    {
        private const ContentObjectPropertyAccess Editable = ContentObjectPropertyAccess.InspectableForReadingAndWriting;
        private const ContentObjectPropertyAccess RuntimeState = ContentObjectPropertyAccess.RuntimeRead | ContentObjectPropertyAccess.RuntimeWrite;

        private static readonly EnumPropertyType<PlaybackState> PlaybackStateType = new EnumPropertyType<PlaybackState>("PlaybackState");
        private static readonly EnumPropertyType<SequenceFadeMode> SequenceFadeModeType = new EnumPropertyType<SequenceFadeMode>("SequenceFadeMode");
        private static readonly EnumPropertyType<SequenceBlendMode> SequenceBlendModeType = new EnumPropertyType<SequenceBlendMode>("SequenceBlendMode");

        public static readonly IntPropertyDescriptor PropertyPriority = new IntPropertyDescriptor("Priority", "Priority", Editable, 0, "Sequences of higher priority are rendered over those of lower priority.");

        public static readonly IntPropertyDescriptor PropertyExcludeCollection = new IntPropertyDescriptor("ExcludeCollection", "Mutex Group", Editable, 0, "The mutex group the sequence belongs to; 0 for none.");

        public static readonly IntPropertyDescriptor PropertyMutexPosition = new IntPropertyDescriptor("MutexPosition", "Mutex Position", ContentObjectPropertyAccess.ReadingLocalWriting, 0, "The position of the sequence in its mutex group.");

        public static readonly ObjectRefCollectionPropertyDescriptor PropertyItems = new ObjectRefCollectionPropertyDescriptor("Items", "Items",
            ContentObjectPropertyAccess.DesignTimeRead | ContentObjectPropertyAccess.DesignTimeWrite | ContentObjectPropertyAccess.RuntimeRead, SequenceItem.Class, "The items on the sequence's timeline.");

        public static readonly ObjectRefCollectionPropertyDescriptor PropertyCues = new ObjectRefCollectionPropertyDescriptor("Cues", "Cues",
            ContentObjectPropertyAccess.DesignTimeRead | ContentObjectPropertyAccess.DesignTimeWrite | ContentObjectPropertyAccess.RuntimeRead, SequenceCue.Class, "The cues of the sequence, in playing order.");

        public static readonly ObjectRefCollectionPropertyDescriptor PropertyTriggerPoints = new ObjectRefCollectionPropertyDescriptor("TriggerPoints", "Trigger Points",
            ContentObjectPropertyAccess.DesignTimeRead | ContentObjectPropertyAccess.DesignTimeWrite | ContentObjectPropertyAccess.RuntimeRead, SequenceTriggerPoint.Class, "The trigger points of the sequence.");

        public static readonly TimePropertyDescriptor PropertyStart = new TimePropertyDescriptor("StartPosition", "Start Position", Editable, 0L, "Where the sequence starts playing, in microseconds.");

        public static readonly BoolPropertyDescriptor PropertyLoop = new BoolPropertyDescriptor("LoopSequence", "Loop", Editable, false, "Whether the sequence starts again after its end.");

        public static readonly BoolPropertyDescriptor PropertyLoopSegmentEnable = new BoolPropertyDescriptor("LoopSegmentEnable", "Loop Segment", Editable, false, "Whether only a segment of the sequence loops.");

        public static readonly TimePropertyDescriptor PropertyLoopSegmentBegin = new TimePropertyDescriptor("LoopSegmentBegin", "Loop Segment Begin", Editable, 0L, "The begin of the looped segment in microseconds.");

        public static readonly TimePropertyDescriptor PropertyLoopSegmentEnd = new TimePropertyDescriptor("LoopSegmentEnd", "Loop Segment End", Editable, 0L, "The end of the looped segment in microseconds.");

        public static readonly EnumPropertyDescriptor<PlaybackState> PropertyPlaybackState = new EnumPropertyDescriptor<PlaybackState>("PlaybackState", "Playback State", RuntimeState,
            PlaybackStateType, PlaybackState.NotPlaying, "Whether the sequence plays.");

        public static readonly BoolPropertyDescriptor PropertyFinishing = new BoolPropertyDescriptor("IsFinishing", "Finishing", RuntimeState, false, "Whether the sequence stops at the end of the current cue.");

        public static readonly FloatPropertyDescriptor PropertyOpacity = new FloatPropertyDescriptor("Opacity", "Opacity", Editable, 100f, "The opacity of the sequence's output in percent.");

        public static readonly TimePropertyDescriptor PropertyPlayerOffset = new TimePropertyDescriptor("PlayerOffset", "Player Offset", RuntimeState, 0L, "The time the player adds to its position, in microseconds.");

        public static readonly TimePropertyDescriptor PropertyPlayerPosition = new TimePropertyDescriptor("PlayerPosition", "Player Position", ContentObjectPropertyAccess.ReadingLocalWriting, 0L, "The time played since the start, in microseconds.");

        public static readonly TimePropertyDescriptor PropertySequencePosition = new TimePropertyDescriptor("SequencePosition", "Sequence Position", RuntimeState, 0L, "The position in the sequence in microseconds.");

        public static readonly TimePropertyDescriptor PropertySequenceFadeOutTime = new TimePropertyDescriptor("SequenceFadeOutTime", "Fade Out Time", Editable, 0L, "The fade-out time of the sequence in microseconds.");

        public static readonly TimePropertyDescriptor PropertySequenceFadeInTime = new TimePropertyDescriptor("SequenceFadeInTime", "Fade In Time", Editable, 0L, "The fade-in time of the sequence in microseconds.");

        public static readonly EnumPropertyDescriptor<SequenceFadeMode> PropertySequenceFadeOutMode = new EnumPropertyDescriptor<SequenceFadeMode>("SequenceFadeOutMode", "Fade Out Mode", Editable,
            SequenceFadeModeType, SequenceFadeMode.FadeOut, "How the sequence fades out when it stops.");

        public static readonly BoolPropertyDescriptor PropertyIsStopping = new BoolPropertyDescriptor("IsStopping", "Stopping", RuntimeState, false, "Whether the sequence is fading out to stop.");

        public static readonly EnumPropertyDescriptor<SequenceBlendMode> PropertySequenceBlendMode = new EnumPropertyDescriptor<SequenceBlendMode>("SequenceBlendMode", "Blend Mode", Editable,
            SequenceBlendModeType, SequenceBlendMode.Normal, "How the sequence's output is combined with that of lower priority.");

        public static readonly ContentObjectMethodDescriptor MethodStart = new ContentObjectMethodDescriptor("Start", "Starts the sequence from its start position.", null);

        public static readonly ContentObjectMethodDescriptor MethodPause = new ContentObjectMethodDescriptor("Pause", "Pauses the sequence.", null);

        public static readonly ContentObjectMethodDescriptor MethodContinue = new ContentObjectMethodDescriptor("Continue", "Continues a paused sequence.", null);

        public static readonly ContentObjectMethodDescriptor MethodStop = new ContentObjectMethodDescriptor("Stop", "Stops the sequence.", null);

        public static readonly ContentObjectMethodDescriptor MethodSetFinish = new ContentObjectMethodDescriptor("SetFinish", "Sets whether the sequence stops at the end of the current cue.", null,
            new ContentObjectMethodArgument("finish", BoolProperty.Type, ContentObjectMethodArgumentDirection.In, "True to stop at the end of the current cue."));

        public static readonly ContentObjectMethodDescriptor MethodGoToPreviousCue = new ContentObjectMethodDescriptor("GoToPreviousCue", "Goes to the start of the previous cue.", null);

        public static readonly ContentObjectMethodDescriptor MethodGoToNextCue = new ContentObjectMethodDescriptor("GoToNextCue", "Goes to the start of the next cue.", null);

        public static readonly ContentObjectMethodDescriptor MethodGoToCue = new ContentObjectMethodDescriptor("GoToCue", "Goes to the start of a cue.", null,
            new ContentObjectMethodArgument("cue", new ObjectRefPropertyType(SequenceCue.Class), ContentObjectMethodArgumentDirection.In, "The cue of this sequence."));

        public static readonly ContentObjectMethodDescriptor MethodStartCue = new ContentObjectMethodDescriptor("StartCue", "Starts the sequence at a cue.", null,
            new ContentObjectMethodArgument("cue", new ObjectRefPropertyType(SequenceCue.Class), ContentObjectMethodArgumentDirection.In, "The cue of this sequence."));

        public static readonly ContentClass Class = new ContentClass("Sequence", "Sequence", "A timeline of items, divided into cues.", PropertyAnimator.Class,
            new ContentObjectPropertyDescriptor[]
            {
                PropertyPriority, PropertyExcludeCollection, PropertyMutexPosition, PropertyItems, PropertyCues, PropertyTriggerPoints,
                PropertyStart, PropertyLoop, PropertyLoopSegmentEnable, PropertyLoopSegmentBegin, PropertyLoopSegmentEnd,
                PropertyPlaybackState, PropertyFinishing, PropertyOpacity, PropertyPlayerOffset, PropertyPlayerPosition, PropertySequencePosition,
                PropertySequenceFadeOutTime, PropertySequenceFadeInTime, PropertySequenceFadeOutMode, PropertyIsStopping, PropertySequenceBlendMode
            },
            new[] { MethodStart, MethodPause, MethodContinue, MethodStop, MethodSetFinish, MethodGoToPreviousCue, MethodGoToNextCue, MethodGoToCue, MethodStartCue });

        public static readonly ContentObjectType Type = new ContentObjectType(Class.DisplayName, Class.Identifier, Class);
    }
}
