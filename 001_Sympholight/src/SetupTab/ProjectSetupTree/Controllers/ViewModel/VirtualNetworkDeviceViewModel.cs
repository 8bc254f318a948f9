/*
 * Forms the virtual root node of the controllers tree. It has no managed device, a localized
 * display name, and a HasChildren flag that is re-announced whenever its children change while the
 * node is active.
 */
using System.Collections.Specialized;
using Sympholight.Common;
using SympholightCore;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
	internal sealed class VirtualNetworkDeviceViewModel : NetworkDeviceViewModel
	{
		public VirtualNetworkDeviceViewModel(IDispatcherWrapper dispatcherWrapper = null) : base(dispatcherWrapper) => DisplayName = Strings.ResourceManager.GetString("ProjectSetupTree_VirtualDevice");

		private void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
			=> OnPropertyChanged(nameof(HasChildren));

		public bool HasChildren => Children.Count > 0;

		protected override void DeactivateInternal()
			=> Children.CollectionChanged -= OnChildrenChanged;

		protected override void ActivateInternal()
		{
			Children.CollectionChanged += OnChildrenChanged;
			// Announcing HasChildren on activation refreshes bindings for children that changed
			// while the node was inactive.
			OnPropertyChanged(nameof(HasChildren));
		}
	}
}
