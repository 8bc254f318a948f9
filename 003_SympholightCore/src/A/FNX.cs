/*
 * Exposes KBX's single shared BitArray data-type instance, js, as E.
 */
using System.Collections;

namespace A
{
	internal static class FNX
	{
		public static readonly UEK<BitArray> E = KBX.js;
	}
}
