/*
 * Sealed runtime block property holding a ProPhotoColor; it passes owner, descriptor and initial
 * value unchanged to the generic base class.
 */
using Torverex.Scripting.Compatibility;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model
{
	sealed class ProPhotoColorRuntimeBlockProperty : RuntimeBlockProperty<ProPhotoColor>
	{
		public ProPhotoColorRuntimeBlockProperty(RuntimeBlock owner, BlockPropertyDescriptor<ProPhotoColor, ProPhotoColor> propertyDescriptor, ProPhotoColor initialValue)
			: base(owner, propertyDescriptor, initialValue)
		{
		}
	}
}
