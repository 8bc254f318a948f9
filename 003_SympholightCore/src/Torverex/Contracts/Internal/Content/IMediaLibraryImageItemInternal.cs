namespace Torverex.Contracts.Internal.Content
{
    public interface IMediaLibraryImageItemInternal : IMediaLibraryItemInternal
    {
        int Width { get; set; }

        int Height { get; set; }

        string OriginalFilePath { get; set; }

        string ThumbnailPath { get; set; }

        string TranscodedFilePath { get; set; }

        string Hash { get; set; }
    }
}
