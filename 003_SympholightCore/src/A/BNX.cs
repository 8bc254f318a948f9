/*
 * Exposes the data-type instance JEK.ks for StringDescriptionPair values as E.
 */
using Torverex.Base.Data;

namespace A
{
	internal static class BNX
	{
		public static readonly UEK<StringDescriptionPair> E = JEK.ks;
	}
}
