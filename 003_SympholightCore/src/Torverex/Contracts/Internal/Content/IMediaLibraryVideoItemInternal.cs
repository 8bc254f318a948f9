namespace Torverex.Contracts.Internal.Content
{
    public interface IMediaLibraryVideoItemInternal : IMediaLibraryImageItemInternal
    {
        int EncodedWidth { get; set; }

        int EncodedHeight { get; set; }

        /// <summary>
        /// In seconds.
        /// </summary>
        double Duration { get; set; }

        double Framerate { get; set; }
    }
}
