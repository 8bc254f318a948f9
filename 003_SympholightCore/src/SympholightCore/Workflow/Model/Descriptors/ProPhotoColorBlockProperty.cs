using Torverex.Scripting.Compatibility;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors {
	/// <summary Text="true">
	/// Defines the data type of a pro photo color property.
	/// </summary>
	public static class ProPhotoColorBlockProperty {
		/// <summary>
		/// The singleton pro photo color data type instance.
		/// </summary>
		public static readonly ValueTypeBlockDataType<ProPhotoColor> Type = ProPhotoColorDataType.Instance;
	}
}
