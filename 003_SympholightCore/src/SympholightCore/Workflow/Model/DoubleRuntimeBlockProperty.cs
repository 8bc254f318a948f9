/*
 * Sealed runtime block property holding a double; it passes owner, descriptor and initial value
 * unchanged to the generic base.
 */
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model
{
	sealed class DoubleRuntimeBlockProperty : RuntimeBlockProperty<double>
	{
		public DoubleRuntimeBlockProperty(RuntimeBlock owner, BlockPropertyDescriptor<double, double> propertyDescriptor, double initialValue)
			: base(owner, propertyDescriptor, initialValue)
		{
		}
	}
}
