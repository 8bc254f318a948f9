/*
 * Exposes the data-type instance QBX.ke for HdrIntensity values as E.
 */
using Torverex.Scripting.Compatibility;

namespace A
{
	internal static class VNX
	{
		public static readonly UEK<HdrIntensity> E = QBX.ke;
	}
}
