/*
 * Exposes the data-type instance YBX.kk for ProPhotoColor values as E.
 */
using Torverex.Scripting.Compatibility;

namespace A
{
	internal static class LNX
	{
		public static readonly UEK<ProPhotoColor> E = YBX.kk;
	}
}
