namespace Torverex.Content.Model
{
    /// <summary>
    /// How a sequence or cue fades out when it is left.
    /// </summary>
    public enum SequenceFadeMode
    {
        FadeOut,
        Cut
    }
}
