/*
 * Sealed runtime block property whose value is an int array; it passes its owner, descriptor and
 * starting value unchanged to the generic base.
 */
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Engine
{
	public class IntArrayRuntimeBlockProperty : RuntimeBlockProperty<int[]>
	{
		public IntArrayRuntimeBlockProperty(RuntimeBlock owner, BlockPropertyDescriptor<int[], int[]> propertyDescriptor, int[] initialValue)
			: base(owner, propertyDescriptor, initialValue)
		{
		}
	}
}
