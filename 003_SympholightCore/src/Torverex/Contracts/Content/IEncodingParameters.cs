namespace Torverex.Contracts.Content
{
    /// <summary>
    /// How an imported video is encoded for the media library.
    /// </summary>
    public interface IEncodingParameters
    {
        int Width { get; }

        int Height { get; }

        int BitRate { get; }
    }
}
