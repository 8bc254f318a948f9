using Torverex.Base.Data;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors {
	/// <summary Text="true">
	/// Defines the data type of a GUID description pair property.
	/// </summary>
	public static class GuidDescriptionPairBlockProperty {
		/// <summary>
		/// The singleton GUID description pair data type instance.
		/// </summary>
		public static readonly ValueTypeBlockDataType<GuidDescriptionPair> Type = GuidDescriptionPairDataType.Instance;
	}
}
