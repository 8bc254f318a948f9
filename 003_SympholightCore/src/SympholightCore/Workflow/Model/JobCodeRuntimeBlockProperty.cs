/*
 * Sealed runtime block property holding a BitArray; it passes owner, descriptor and initial value
 * unchanged to the generic base.
 */
using System.Collections;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model
{
	sealed class JobCodeRuntimeBlockProperty : RuntimeBlockProperty<BitArray>
	{
		public JobCodeRuntimeBlockProperty(RuntimeBlock owner, BlockPropertyDescriptor<BitArray, BitArray> propertyDescriptor, BitArray initialValue)
			: base(owner, propertyDescriptor, initialValue)
		{
		}
	}
}
