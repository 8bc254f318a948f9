using Torverex.Base.Data;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors {
	/// <summary Text="true">
	/// Defines the data type of a string description pair property.
	/// </summary>
	public static class StringDescriptionPairBlockProperty {
		/// <summary>
		/// The singleton string description pair data type instance.
		/// </summary>
		public static readonly ValueTypeBlockDataType<StringDescriptionPair> Type = StringDescriptionPairDataType.Instance;
	}
}
