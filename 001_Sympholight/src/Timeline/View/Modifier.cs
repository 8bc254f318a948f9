/*
 * The modifier keys, and the move and stretch modes, used for timeline interaction.
 */
namespace Sympholight.Timeline.View
{
    public enum Modifier
    {
        None,
        Shift,
        Ctrl,
        Alt,
        Move,
        Stretch,
        ControlKey,
        ShiftKey,
    }
}
