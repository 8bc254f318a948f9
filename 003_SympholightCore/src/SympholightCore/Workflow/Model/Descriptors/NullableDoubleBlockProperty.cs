using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors {
	/// <summary Text="true">
	/// Defines the data type of a nullable double property.
	/// </summary>
	public static class NullableDoubleBlockProperty {
		/// <summary>
		/// The singleton nullable double data type instance.
		/// </summary>
		public static readonly ValueTypeBlockDataType<double?> Type = NullableDoubleDataType.Instance;
	}
}
