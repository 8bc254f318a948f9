namespace Torverex.Content.Model
{
    /// <summary>
    /// Whether a sequence plays. None, NotPlaying and Stopped all name the state of a sequence
    /// that doesn't play.
    /// </summary>
    public enum PlaybackState
    {
        None = 0,
        NotPlaying = 0,
        Stopped = 0,
        Playing = 1,
        Paused = 2
    }
}
