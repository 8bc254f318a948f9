/*
 * Sealed runtime block property holding a MediaLibraryImageItem. It accepts an untyped
 * BlockPropertyDescriptor and passes it to the generic base.
 */
using Torverex.Content.MediaLibrary;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model
{
	sealed class MediaLibraryImageItemBlockProperty : RuntimeBlockProperty<MediaLibraryImageItem>
	{
		public MediaLibraryImageItemBlockProperty(RuntimeBlock owner, BlockPropertyDescriptor propertyDescriptor, MediaLibraryImageItem initialValue)
			: base(owner, propertyDescriptor, initialValue)
		{
		}
	}
}
