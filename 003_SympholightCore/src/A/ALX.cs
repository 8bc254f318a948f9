/*
 * Design-time block property holding an int array, built from a descriptor typed int array to int
 * array.
 */
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
	internal sealed class ALX : DesignTimeBlockProperty<int[]>
	{
		public ALX(BlockPropertyDescriptor<int[], int[]> descriptor, IDesignTimeBlock owner, int[] initialValue)
			: base(descriptor, owner, initialValue)
		{
		}
	}
}
