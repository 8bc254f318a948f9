/*
 * Exposes the static data-type instance WBX<TValue>.kd as E for each convertible struct type.
 */
using System;

namespace A
{
	internal static class ANX<TValue> where TValue : struct, IConvertible
	{
		public static readonly UEK<TValue> E = WBX<TValue>.kd;
	}
}
