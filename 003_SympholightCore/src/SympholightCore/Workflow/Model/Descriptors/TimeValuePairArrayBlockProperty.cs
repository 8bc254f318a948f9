using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors {
	/// <summary Text="true">
	/// Defines the data type of a time/value pair array.
	/// </summary>
	public static class TimeValuePairArrayBlockProperty {
		/// <summary>
		/// The singleton time/value array data type instance.
		/// </summary>
		public static readonly ValueTypeBlockDataType<TimeValuePair[]> Type = TimeValuePairArrayDataType.Instance;
	}
}
