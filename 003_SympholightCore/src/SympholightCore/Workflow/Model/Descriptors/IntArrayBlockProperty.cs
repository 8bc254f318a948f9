using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors {
	/// <summary Text="true">
	/// Defines the data type of an int array property.
	/// </summary>
	public static class IntArrayBlockProperty {
		/// <summary>
		/// The singleton int array data type instance.
		/// </summary>
		public static readonly ValueTypeBlockDataType<int[]> Type = IntArrayDataType.Instance;
	}
}
