using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors {
	/// <summary Text="true">
	/// Defines the data type of an object property.
	/// </summary>
	public static class ObjectBlockProperty {
		/// <summary>
		/// The singleton object data type instance.
		/// </summary>
		public static readonly ValueTypeBlockDataType<System.Object> Type = ObjectDataType.Instance;
	}
}
