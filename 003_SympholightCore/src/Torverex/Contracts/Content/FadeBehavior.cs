namespace Torverex.Contracts.Content
{
    /// <summary>
    /// Whose fade times a cue uses.
    /// </summary>
    public enum FadeBehavior
    {
        Sequence,
        Cue
    }
}
