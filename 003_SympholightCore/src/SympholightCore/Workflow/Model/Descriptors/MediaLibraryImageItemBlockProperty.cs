using Torverex.Content.MediaLibrary;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors {
	/// <summary Text="true">
	/// Defines the data type of a media library image item property.
	/// </summary>
	public static class MediaLibraryImageItemBlockProperty {
		/// <summary>
		/// The singleton media library image item data type instance.
		/// </summary>
		public static readonly ValueTypeBlockDataType<MediaLibraryImageItem> Type = MediaLibraryImageItemDataType.Instance;
	}
}
