using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
	/// <summary>
	/// Design-time block property holding a boolean.
	/// </summary>
	internal sealed class BoolDesignTimeBlockProperty : DesignTimeBlockProperty<bool>
	{
		public BoolDesignTimeBlockProperty(BlockPropertyDescriptor<bool, bool> descriptor, IDesignTimeBlock owner, bool initialValue)
			: base(descriptor, owner, initialValue)
		{
		}
	}
}
