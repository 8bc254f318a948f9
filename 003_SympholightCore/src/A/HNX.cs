/*
 * Exposes the data-type instance SBX.kh for MediaLibraryImageItem values as E.
 */
using Torverex.Content.MediaLibrary;

namespace A
{
	internal static class HNX
	{
		public static readonly UEK<MediaLibraryImageItem> E = SBX.kh;
	}
}
