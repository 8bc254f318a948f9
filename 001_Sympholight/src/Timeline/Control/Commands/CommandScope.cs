namespace Sympholight.Timeline.Control.Commands
{
    /// <summary>
    /// What a timeline command (resizing effects to their fixtures) applies to: the selected
    /// items (One; Default when the command names none), every item of the selected track, or
    /// every track of the sequence.
    /// </summary>
    public enum CommandScope
    {
        Default,
        One,
        Selection,
        Track,
        All
    }
}
