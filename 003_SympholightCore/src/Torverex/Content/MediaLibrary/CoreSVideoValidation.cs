using log4net;
using Torverex.Contracts.Internal.Content;

namespace Torverex.Content.MediaLibrary
{
	/// <summary>
	/// Checks that the videos of a show can be played by a Core S controller: their encoded
	/// picture must fit 1080p (1920 x 1080). The media library keeps no codec of a video, so the
	/// format is judged by the encoded size the transcoder wrote.
	/// </summary>
	public sealed class CoreSVideoValidation
	{
		public const int MaxEncodedWidth = 1920;

		public const int MaxEncodedHeight = 1080;

		private static readonly ILog Log = LogManager.GetLogger(typeof(CoreSVideoValidation));

		private readonly bool logRejections;

		/// <param name="logRejections">true to log every video refused, with its encoded size</param>
		public CoreSVideoValidation(bool logRejections)
		{
			this.logRejections = logRejections;
		}

		/// <summary>
		/// True when the video fits 1080p. <paramref name="supportedVideoFormat"/> tells whether
		/// the video was transcoded at all (it has an encoded size).
		/// </summary>
		public bool IsEncodingValid(IMediaLibraryVideoItemInternal video, out bool supportedVideoFormat)
		{
			supportedVideoFormat = video != null && video.EncodedWidth > 0 && video.EncodedHeight > 0;
			var valid = supportedVideoFormat && video.EncodedWidth <= MaxEncodedWidth && video.EncodedHeight <= MaxEncodedHeight;
			if (!valid && logRejections && video != null)
				Log.WarnFormat("{0}: {1} x {2}", video.DisplayName, video.EncodedWidth, video.EncodedHeight);
			return valid;
		}
	}
}
