namespace Sympholight
{
    /// <summary>
    /// How the output mute is shown and set; stored by name in the MuteDisplayMode setting.
    /// </summary>
    public enum MuteDisplayModes
    {
        MuteOutputDuringInactivity,
        TimeEditable
    }
}
