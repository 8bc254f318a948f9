namespace Torverex.Content.Model
{
    /// <summary>
    /// How the output of a sequence is combined with the sequences of lower priority.
    /// </summary>
    public enum SequenceBlendMode
    {
        Normal,
        Additive
    }
}
