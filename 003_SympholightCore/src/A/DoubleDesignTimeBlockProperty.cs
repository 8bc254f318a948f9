using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
	/// <summary>
	/// Design-time block property holding a double.
	/// </summary>
	internal sealed class DoubleDesignTimeBlockProperty : DesignTimeBlockProperty<double>
	{
		public DoubleDesignTimeBlockProperty(BlockPropertyDescriptor<double, double> descriptor, IDesignTimeBlock owner, double initialValue)
			: base(descriptor, owner, initialValue)
		{
		}
	}
}
