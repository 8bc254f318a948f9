using Torverex.Contracts.Internal.Content;

namespace SympholightWebApi.Entities.MediaLibrary
{
    /// <summary>
    /// Wrapper for IMediaLibraryImageItemInternal.
    /// </summary>
    public class MediaLibraryImageItem : MediaLibraryItem
    {
        #region fields
        /// <summary>
        /// Same object as the base item, held under its image type to reach image-only members.
        /// </summary>
        private readonly IMediaLibraryImageItemInternal _imageItem;
        #endregion

        #region constructor
        /// <summary>
        /// Creates new instance of <see cref="MediaLibraryImageItem"/>.
        /// </summary>
        public MediaLibraryImageItem(IMediaLibraryImageItemInternal imageItem) : base(imageItem)
        {
            _imageItem = imageItem;
        }
        #endregion

        #region IMediaLibraryImageItemInternal

        /// <summary>
        /// The width of the image.
        /// </summary>
        public int Width
        {
            get
            {
                return _imageItem.Width;
            }

            // Setters write through to the wrapped item, so JSON population changes the library
            // item directly.
            set
            {
                _imageItem.Width = value;
            }
        }

        /// <summary>
        /// The height of the image.
        /// </summary>
        public int Height
        {
            get
            {
                return _imageItem.Height;
            }

            set
            {
                _imageItem.Height = value;
            }
        }

        /// <summary>
        /// Path to the original file.
        /// </summary>
        public string OriginalFilePath
        {
            get
            {
                return _imageItem.OriginalFilePath;
            }
            set
            {
                _imageItem.OriginalFilePath = value;
            }
        }

        /// <summary>
        /// Path to the thumbnail file.
        /// </summary>
        public string ThumbnailPath
        {
            get
            {
                return _imageItem.ThumbnailPath;
            }
            set
            {
                _imageItem.ThumbnailPath = value;
            }
        }

        /// <summary>
        /// Path to the transcoded file.
        /// </summary>
        public string TranscodedFilePath
        {
            get
            {
                return _imageItem.TranscodedFilePath;
            }
            set
            {
                _imageItem.TranscodedFilePath = value;
            }
        }

        /// <summary>
        /// The hash of the file.
        /// </summary>
        public string Hash
        {
            get
            {
                return _imageItem.Hash;
            }
            set
            {
                _imageItem.Hash = value;
            }
        }

        #endregion
    }
}
