namespace Torverex.Contracts.Content.Effects
{
    /// <summary>
    /// An effect that plays a video of the media library.
    /// </summary>
    public interface IVideoEffect : IEffect
    {
    }
}
