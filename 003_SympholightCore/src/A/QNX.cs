/*
 * Exposes the data-type instance ZBX.kb for DateTime values as E.
 */
using System;

namespace A
{
	internal static class QNX
	{
		public static readonly UEK<DateTime> E = ZBX.kb;
	}
}
