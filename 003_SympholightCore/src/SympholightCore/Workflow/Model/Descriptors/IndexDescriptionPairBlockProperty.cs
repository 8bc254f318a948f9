using Torverex.Base.Data;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors {
	/// <summary Text="true">
	/// Defines the data type of an index description pair property.
	/// </summary>
	public static class IndexDescriptionPairBlockProperty {
		/// <summary>
		/// The singleton index description pair data type instance.
		/// </summary>
		public static readonly ValueTypeBlockDataType<IndexDescriptionPair> Type = IndexDescriptionPairDataType.Instance;
	}
}
