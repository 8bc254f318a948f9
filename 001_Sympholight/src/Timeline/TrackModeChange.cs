/*
 * Lists two mode changes, Mute and Solo, with implicit values 0 and 1.
 */
namespace Sympholight.Timeline
{
    public enum TrackModeChange
    {
        Mute,
        Solo
    }
}
