using Torverex.Contracts.UserAccess;
using Torverex.Contracts.Content;

namespace SympholightWebApi.Entities.MediaLibrary
{
    /// <summary>
    /// Import video file arguments.
    /// </summary>
    public class ImportVideoArguments : IEncodingParameters
    {
        #region public properties

        /// <summary>
        /// Name of the media library item.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Location of the source file.
        /// </summary>
        public UserLocation Source { get; set; }

        /// <summary>
        /// Absolute path of the source file.
        /// </summary>
        public string SourceFilename { get; set; }

        /// <summary>
        /// ID of the folder that contains the file.
        /// </summary>
        public string MediaLibraryFolder { get; set; }

        /// <summary>
        /// Width of the output file.
        /// </summary>
        public int Width { get; set; } = 1280;

        /// <summary>
        /// Height of the output file.
        /// </summary>
        public int Height { get; set; } = 720;

        /// <summary>
        /// Bitrate of the output file.
        /// </summary>
        public int BitRate { get; set; } = 4000;

        #endregion
    }
}
