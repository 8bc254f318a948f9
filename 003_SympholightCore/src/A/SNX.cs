/*
 * Exposes the library's shared Int64BlockDataType instance, typed long to long, as E.
 */
using SympholightCore.Workflow.Model.DataTypes;

namespace A
{
	internal static class SNX
	{
		public static readonly IBlockDataType<long, long> E = Int64BlockDataType.Instance;
	}
}
