/*
 * Builds a new five-element array: the MBX entries followed by HBX.kj.
 */
using System.Linq;
using SympholightCore.Workflow.Model.DataTypes;

namespace A
{
	internal static class XBX
	{
		public static readonly IBlockDataType[] E = MBX.E.Concat(new IBlockDataType[1]
		{
			HBX.kj
		}).ToArray();
	}
}
