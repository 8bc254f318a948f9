/*
 * Exposes the data-type instance CBX.kg for int arrays as E.
 */
using SympholightCore.Workflow.Model.DataTypes;

namespace A
{
	internal static class RNX
	{
		public static readonly UEK<int[]> E = CBX.kg;
	}
}
