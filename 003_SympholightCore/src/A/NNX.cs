/*
 * Exposes the library's shared StringBlockDataType instance, typed string to string, as E.
 */
namespace A
{
	internal static class NNX
	{
		public static readonly SympholightCore.Workflow.Model.DataTypes.IBlockDataType<string, string> E = SympholightCore.Workflow.Model.DataTypes.StringBlockDataType.Instance;
	}
}
