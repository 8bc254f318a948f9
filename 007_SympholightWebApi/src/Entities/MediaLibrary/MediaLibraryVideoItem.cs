using System;
using Torverex.Contracts.Internal.Content;

namespace SympholightWebApi.Entities.MediaLibrary
{
    /// <summary>
    /// Wrapper for IMediaLibraryVideoItemInternal.
    /// </summary>
    public class MediaLibraryVideoItem : MediaLibraryImageItem
    {
        #region fields
        /// <summary>
        /// Same object as the base item, held under its video type to reach video-only members.
        /// </summary>
        private readonly IMediaLibraryVideoItemInternal _item;
        #endregion

        #region constructor
        /// <summary>
        /// Creates new instance of <see cref="MediaLibraryVideoItem"/>.
        /// </summary>
        public MediaLibraryVideoItem(IMediaLibraryVideoItemInternal mediaLibraryItem) : base(mediaLibraryItem)
        {
            _item = mediaLibraryItem;
        }
        #endregion

        #region IMediaLibraryVideoItemInternal

        /// <summary>
        /// The width of the source encoded file.
        /// </summary>
        public int EncodedWidth
        {
            get
            {
                return _item.EncodedWidth;
            }

            set
            {
                _item.EncodedWidth = value;
            }
        }

        /// <summary>
        /// The height of the source encoded file.
        /// </summary>
        public int EncodedHeight
        {
            get
            {
                return _item.EncodedHeight;
            }

            set
            {
                _item.EncodedHeight = value;
            }
        }

        /// <summary>
        /// Duration of the media in seconds.
        /// </summary>
        public double Duration
        {
            // Seconds, per the wrapped item's contract.
            get
            {
                return _item.Duration;
            }

            set
            {
                _item.Duration = value;
            }
        }

        /// <summary>
        /// The framerate of the media.
        /// </summary>
        public Double Framerate
        {
            get
            {
                return _item.Framerate;
            }

            set
            {
                _item.Framerate = value;
            }
        }

        #endregion
    }
}
