/*
 * Sealed runtime block property holding a nullable double, so null is a valid value and a valid
 * initial value.
 */
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model
{
	sealed class NullableDoubleRuntimeBlockProperty : RuntimeBlockProperty<double?>
	{
		public NullableDoubleRuntimeBlockProperty(RuntimeBlock owner, BlockPropertyDescriptor<double?, double?> propertyDescriptor, double? initialValue)
			: base(owner, propertyDescriptor, initialValue)
		{
		}
	}
}
