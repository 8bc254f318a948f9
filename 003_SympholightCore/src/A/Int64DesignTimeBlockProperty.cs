using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
	/// <summary>
	/// Design-time block property holding a 64-bit integer.
	/// </summary>
	internal sealed class Int64DesignTimeBlockProperty : DesignTimeBlockProperty<long>
	{
		public Int64DesignTimeBlockProperty(BlockPropertyDescriptor<long, long> descriptor, IDesignTimeBlock owner, long initialValue)
			: base(descriptor, owner, initialValue)
		{
		}
	}
}
