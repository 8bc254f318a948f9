/*
 * Lists four data-type instances from GBX, OBX, VBX and NBX in that order; XBX extends this array.
 */
using SympholightCore.Workflow.Model.DataTypes;

namespace A
{
	internal static class MBX
	{
		public static readonly SympholightCore.Workflow.Model.DataTypes.IBlockDataType[] E = new SympholightCore.Workflow.Model.DataTypes.IBlockDataType[4]
		{
			GBX.jv,
			OBX.kc,
			VBX.kf,
			NBX.kn
		};
	}
}
