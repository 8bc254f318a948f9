using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors {
	/// <summary Text="true">
	/// Defines the data type of a string property.
	/// </summary>
	public static class StringBlockProperty {
		/// <summary>
		/// The singleton string data type instance.
		/// </summary>
		public static readonly IBlockDataType<string, string> Type = StringBlockDataType.Instance;
	}
}
