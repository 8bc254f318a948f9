/*
 * Exposes the shared ObjectBlockDataType instance, typed object to object, as E.
 */
using SympholightCore.Workflow.Model.DataTypes;

namespace A
{
	internal static class TNX
	{
		public static readonly IBlockDataType<object, object> E = ObjectBlockDataType.Instance;
	}
}
