namespace Torverex.Content.Model
{
    /// <summary>
    /// A point in a sequence at which workflows are triggered.
    /// </summary>
    public static class SequenceTriggerPoint
    {
        public static readonly TimePropertyDescriptor PropertyPosition = new TimePropertyDescriptor("Position", "Position", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0L, "The position in the sequence in microseconds.");

        public static readonly ContentClass Class = new ContentClass("SequenceTriggerPoint", "Trigger Point", "A point in a sequence at which workflows are triggered.",
            new ContentObjectPropertyDescriptor[] { PropertyPosition }, null);

        /// <summary>
        /// The type is named as the scripting API names its wrapper of trigger points.
        /// </summary>
        public static readonly ContentObjectType Type = new ContentObjectType("TriggerPoint", "TriggerPoint", Class);
    }
}
