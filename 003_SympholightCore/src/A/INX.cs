/*
 * Exposes the data-type instance KEK.kr for GuidDescriptionPair values as E.
 */
using Torverex.Base.Data;

namespace A
{
	internal static class INX
	{
		public static readonly UEK<GuidDescriptionPair> E = KEK.kr;
	}
}
