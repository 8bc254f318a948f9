using Torverex.Scripting.Compatibility;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors {
	/// <summary Text="true">
	/// Defines the data type of a RAW18 intensity property.
	/// </summary>
	public static class HdrIntensityBlockProperty {
		/// <summary>
		/// The singleton intensity data type instance.
		/// </summary>
		public static readonly ValueTypeBlockDataType<HdrIntensity> Type = HdrIntensityDataType.Instance;
	}
}
