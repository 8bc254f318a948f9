using Sympholight.Common;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
	/// <summary>
	/// A grouping node of the controller tree with no managed device of its own; its children are
	/// the devices it groups. An attached device found under a group is moved to its live
	/// controller (see AttachedDeviceViewModel.UpdateLiveDevice).
	/// </summary>
	public class DeviceGroupViewModel : NetworkDeviceViewModel
	{
		public DeviceGroupViewModel(IDispatcherWrapper dispatcherWrapper = null) : base(dispatcherWrapper)
		{
		}

		protected override void DeactivateInternal()
		{
		}
	}
}
