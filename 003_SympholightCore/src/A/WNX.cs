/*
 * Exposes FBX.ka, a second DateTime data-type instance besides QNX's, as E.
 */
using System;

namespace A
{
	internal static class WNX
	{
		public static readonly UEK<DateTime> E = FBX.ka;
	}
}
