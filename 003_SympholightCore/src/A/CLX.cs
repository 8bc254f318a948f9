/*
 * Design-time block property whose value is a MediaLibraryImageItem; unlike several siblings it
 * takes an untyped BlockPropertyDescriptor.
 */
using Torverex.Content.MediaLibrary;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
	internal sealed class CLX : DesignTimeBlockProperty<MediaLibraryImageItem>
	{
		public CLX(BlockPropertyDescriptor descriptor, IDesignTimeBlock owner, MediaLibraryImageItem initialValue)
			: base(descriptor, owner, initialValue)
		{
		}
	}
}
