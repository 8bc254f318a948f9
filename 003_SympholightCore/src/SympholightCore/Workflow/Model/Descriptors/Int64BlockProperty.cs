using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors {
	/// <summary Text="true">
	/// Defines the data type of a 64-bit integer property.
	/// </summary>
	public static class Int64BlockProperty {
		/// <summary>
		/// The singleton 64-bit integer data type instance.
		/// </summary>
		public static readonly IBlockDataType<long, long> Type = A.Int64BlockDataType.Instance;
	}
}
