using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
	/// <summary>
	/// Design-time data port of a value data type.
	/// </summary>
	internal sealed class ValueDesignTimeDataPort : DesignTimeDataPort
	{
		public ValueDesignTimeDataPort(DataPortDescriptor descriptor, IDesignTimeBlock owner)
			: base(descriptor, owner)
		{
		}
	}
}
