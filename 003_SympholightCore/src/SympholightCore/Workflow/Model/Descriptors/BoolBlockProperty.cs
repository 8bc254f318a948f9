using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors {
	/// <summary Text="true">
	/// Defines the data type of a boolean property.
	/// </summary>
	public static class BoolBlockProperty {
		/// <summary>
		/// The singleton boolean data type instance.
		/// </summary>
		public static readonly IBlockDataType<bool, bool> Type = A.BoolBlockDataType.Instance;
	}
}
