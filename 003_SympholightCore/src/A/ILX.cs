/*
 * Design-time block property holding an int, built from a descriptor typed int to int.
 */
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
	internal sealed class ILX : DesignTimeBlockProperty<int>
	{
		public ILX(BlockPropertyDescriptor<int, int> descriptor, IDesignTimeBlock owner, int initialValue)
			: base(descriptor, owner, initialValue)
		{
		}
	}
}
