namespace Torverex.Contracts.Content.Effects
{
    /// <summary>
    /// An effect that shows an image of the media library.
    /// </summary>
    public interface IImageEffect : IEffect
    {
    }
}
