/*
 * Keeps the parent view model's RunningSympholights list in step with the instances that the
 * devices manager currently reports. The caller's dictionary maps each live device to the tree
 * element shown for it and is changed in place. An element is added to or removed from the list
 * and the dictionary together, so the two stay paired. Each update first drops stale entries, then
 * adds new ones.
 */
namespace Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.ViewModel.Helper
{
	using Torverex.Devices.Contracts.Internal.DeviceManagement;
	using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
	using Torverex.Devices.Contracts.Internal.Interfaces.RemoteControl;
	using System.Collections.Generic;
	using System.Linq;

	internal sealed class RunningSympholightsUpdater
	{
		private readonly SympholightInstanceControlViewModel parentViewModel;

		private readonly IRemoteInstanceManager remoteInstanceManager;

		private readonly IDevicesManager devicesManager;

		private readonly Dictionary<ILiveENet2InterfaceSympholight, TreeElement> sympholightInstances;

		public RunningSympholightsUpdater(
			SympholightInstanceControlViewModel parentViewModel,
			IDevicesManager devicesManager,
			IRemoteInstanceManager remoteInstanceManager,
			Dictionary<ILiveENet2InterfaceSympholight, TreeElement> sympholightInstances)
		{
			this.parentViewModel = parentViewModel;
			this.devicesManager = devicesManager;
			this.remoteInstanceManager = remoteInstanceManager;
			this.sympholightInstances = sympholightInstances;
		}

		public void UpdateRunningSympholightsList()
		{
			var currentInstances = this.devicesManager.GetSympholightInstances();

			// The keys are copied to an array because removing from a Dictionary while enumerating
			// its Keys throws InvalidOperationException. For example, with {A, B} tracked and [A,
			// C] current, this loop removes B, the loop below adds C, and A keeps its existing
			// element.
			var keysToRemove = this.sympholightInstances.Keys.ToArray();
			for (int i = 0; i < keysToRemove.Length; i++)
			{
				var item = keysToRemove[i];
				if (!currentInstances.Contains(item))
				{
					// The element removed from the list is the one stored in the dictionary, which
					// is the same object added in the loop below.
					this.parentViewModel.RunningSympholights.Remove(this.sympholightInstances[item]);

					this.sympholightInstances.Remove(item);
				}
			}

			for (int j = 0; j < currentInstances.Length; j++)
			{
				var currentInstance = currentInstances[j];

				// The instance that is this application itself is never listed, and an already
				// tracked device keeps its existing element rather than getting a duplicate.
				if (currentInstance.IsSelf || this.sympholightInstances.ContainsKey(currentInstance))
				{
					continue;
				}

				var showElement = new SympholightShowElement(currentInstance, this.remoteInstanceManager, this.parentViewModel);
				this.parentViewModel.RunningSympholights.Add(showElement);
				this.sympholightInstances[currentInstance] = showElement;
			}
		}
	}
}
