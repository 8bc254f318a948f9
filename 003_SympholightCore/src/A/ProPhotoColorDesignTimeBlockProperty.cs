/*
 * Design-time block property holding a ProPhotoColor value, requiring a descriptor typed
 * ProPhotoColor on both the design-time and runtime side.
 */
using Torverex.Scripting.Compatibility;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
	internal sealed class ProPhotoColorDesignTimeBlockProperty : DesignTimeBlockProperty<ProPhotoColor>
	{
		public ProPhotoColorDesignTimeBlockProperty(BlockPropertyDescriptor<ProPhotoColor, ProPhotoColor> descriptor, IDesignTimeBlock owner, ProPhotoColor initialValue)
			: base(descriptor, owner, initialValue)
		{
		}
	}
}
