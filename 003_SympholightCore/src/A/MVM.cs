using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
	/// <summary>
	/// Design-time data port of a value data type.
	/// </summary>
	internal sealed class MVM : DesignTimeDataPort
	{
		public MVM(DataPortDescriptor descriptor, IDesignTimeBlock owner)
			: base(descriptor, owner)
		{
		}
	}
}
