namespace Torverex.Content.Model
{
    /// <summary>
    /// A mutex group: sequences of which only one plays at a time; the group steps from one to
    /// the next.
    /// </summary>
    public static class MutexGroup
    {
        public static readonly IntPropertyDescriptor PropertyDescriptorMutexId = new IntPropertyDescriptor("MutexGroupId", "Mutex Group ID", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0,
            "The number sequences name in their mutex group property.");

        public static readonly ObjectRefCollectionPropertyDescriptor PropertySequences = new ObjectRefCollectionPropertyDescriptor("Sequences", "Sequences",
            ContentObjectPropertyAccess.DesignTimeRead | ContentObjectPropertyAccess.DesignTimeWrite | ContentObjectPropertyAccess.RuntimeRead | ContentObjectPropertyAccess.RuntimeWrite,
            Sequence.Class, "The sequences of the group, in stepping order.");

        public static readonly BoolPropertyDescriptor PropertyLoopGroup = new BoolPropertyDescriptor("LoopGroup", "Loop", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false,
            "Whether stepping past the last sequence goes on with the first.");

        public static readonly ContentObjectMethodDescriptor MethodStart = new ContentObjectMethodDescriptor("Start", "Plays the current sequence of the group.", null);

        public static readonly ContentObjectMethodDescriptor MethodPause = new ContentObjectMethodDescriptor("Pause", "Pauses the current sequence.", null);

        public static readonly ContentObjectMethodDescriptor MethodContinue = new ContentObjectMethodDescriptor("Continue", "Continues the current sequence.", null);

        public static readonly ContentObjectMethodDescriptor MethodStop = new ContentObjectMethodDescriptor("Stop", "Stops the current sequence.", null);

        public static readonly ContentObjectMethodDescriptor MethodNextSequence = new ContentObjectMethodDescriptor("NextSequence", "Stops the current sequence and plays the next.", null);

        public static readonly ContentObjectMethodDescriptor MethodPreviousSequence = new ContentObjectMethodDescriptor("PreviousSequence", "Stops the current sequence and plays the previous.", null);

        public static readonly ContentObjectMethodDescriptor MethodGotoSequence = new ContentObjectMethodDescriptor("GotoSequence", "Stops the current sequence and plays the one at an index.", null,
            new ContentObjectMethodArgument("index", IntProperty.Type, ContentObjectMethodArgumentDirection.In, "The index of the sequence in the group, from 0."));

        public static readonly ContentClass Class = new ContentClass("MutexGroup", "Mutex Group", "Sequences of which only one plays at a time.",
            new ContentObjectPropertyDescriptor[] { PropertyDescriptorMutexId, PropertySequences, PropertyLoopGroup },
            new[] { MethodStart, MethodPause, MethodContinue, MethodStop, MethodNextSequence, MethodPreviousSequence, MethodGotoSequence });

        public static readonly ContentObjectType Type = new ContentObjectType(Class.DisplayName, Class.Identifier, Class);
    }
}
