/*
 * Exposes the data-type instance RBX.ki for nullable doubles as E.
 */
namespace A
{
	internal static class YNX
	{
		public static readonly UEK<double?> E = RBX.ki;
	}
}
