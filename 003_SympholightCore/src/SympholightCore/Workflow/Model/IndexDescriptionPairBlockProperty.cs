/*
 * Sealed runtime block property holding a long; it passes owner, descriptor and initial value
 * unchanged to the generic base.
 */
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model
{
	sealed class IndexDescriptionPairBlockProperty : RuntimeBlockProperty<long>
	{
		public IndexDescriptionPairBlockProperty(RuntimeBlock owner, BlockPropertyDescriptor<long, long> propertyDescriptor, long initialValue)
			: base(owner, propertyDescriptor, initialValue)
		{
		}
	}
}
