/*
 * Sealed runtime block property holding a bool; it passes owner, descriptor and initial value
 * unchanged to the generic base class.
 */
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model
{
	sealed class DiagnosticConstantBlockProperty : RuntimeBlockProperty<bool>
	{
		public DiagnosticConstantBlockProperty(RuntimeBlock owner, BlockPropertyDescriptor<bool, bool> propertyDescriptor, bool initialValue)
			: base(owner, propertyDescriptor, initialValue)
		{
		}
	}
}
