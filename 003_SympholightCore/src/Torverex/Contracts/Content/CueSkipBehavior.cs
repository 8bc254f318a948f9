namespace Torverex.Contracts.Content
{
    /// <summary>
    /// How a cue is left when the next cue is called before its end.
    /// </summary>
    public enum CueSkipBehavior
    {
        FadeOut,
        Cut
    }
}
