namespace Torverex.Content.Model.Attributes
{
    /// <summary>
    /// The range of a cue property whose values over all cues of a sequence share a quota: each
    /// value is at least <see cref="Min"/>, and the values of the sequence's cues add up to at most
    /// <see cref="Max"/>.
    /// </summary>
    public sealed class ContentObjectPropertySequenceCueValueRangeAttribute : ContentObjectPropertyAttribute
    {
        public const int AttributeID = 5;

        public ContentObjectPropertySequenceCueValueRangeAttribute(long min, long max)
            : base(AttributeID)
        {
            Min = min;
            Max = max;
        }

        public long Min { get; }

        public long Max { get; }
    }
}
