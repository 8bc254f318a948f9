using Sympholight.Common;
using SympholightCore;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
	/// <summary>
	/// The permanent top-level group of the controller tree that holds the endpoints not attached
	/// to any controller of the show.
	/// </summary>
	public sealed class UnassignedEndpointsVm : DeviceGroupViewModel
	{
		public UnassignedEndpointsVm(IDispatcherWrapper dispatcherWrapper = null) : base(dispatcherWrapper) => DisplayName = Strings.ResourceManager.GetString("ProjectSetupTree_UnassignedEndpoints");
	}
}
