/*
 * Exposes the shared BoolBlockDataType instance, typed bool to bool, as E.
 */
using SympholightCore.Workflow.Model.DataTypes;

namespace A
{
	internal static class ZNX
	{
		public static readonly IBlockDataType<bool, bool> E = BoolBlockDataType.Instance;
	}
}
