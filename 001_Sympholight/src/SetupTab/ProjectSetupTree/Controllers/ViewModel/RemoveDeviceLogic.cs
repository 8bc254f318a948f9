/*
 * Backs the Ctrl+R remove command of the controllers tree. Selected items are split into attached
 * devices, which are removed by one device-removal command, and other devices, whose removal is
 * wrapped in one undo transaction that also strips their layout elements and removes DMX and DALI
 * buses left unused. Every change is recorded through the undo/redo manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Interfaces.Dali.Topology;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Torverex.Devices.Interfaces.EBus.Topology;
using Torverex.Devices.Interfaces.Serial.Topology;
using log4net;
using Sympholight.Commands;
using Sympholight.Commands.Devices;
using Sympholight.Commands.Layouts;
using Sympholight.Commands.Wires;
using Sympholight.Common.Commands;
using Sympholight.Editor;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
	public class RemoveDeviceLogic
	{
		private readonly ControllersInProjectTreeVm _vm;
		private readonly RelayCommand _removeCmd;

		public RemoveDeviceLogic(ControllersInProjectTreeVm vm)
		{
			_vm = vm;
			_removeCmd = new UIRelayCommand(Strings.ResourceManager.GetString("ProjectSetupTree_RemoveDevice"), DoRemoveCommand, CanRemoveCommand, Key.R, ModifierKeys.Control);
		}

		public RelayCommand RemoveCommand => _removeCmd;

		internal void RemoveVirtualDevice(IList<IManagedDevice> devs)
		{
			_vm.UndoRedoManager.RecordCommand(new RemoveDeviceCommand(devs, _vm.SystemModel));
		}

		private bool CanRemoveCommand(object parameter)
		{
			// Taken together, the two Any clauses mean that some selected item is not a
			// VirtualNetworkDeviceViewModel. So an empty selection, or one holding only the
			// virtual root, disables the command, while the virtual root plus one attached device
			// enables it.
			return !(_vm.SelectedDevices.Count == 1 && _vm.SelectedDevices[0] is VirtualNetworkDeviceViewModel) && (_vm.SelectedDevices.Where(dev => !(dev is VirtualNetworkDeviceViewModel)).Any(dev => !(dev is AttachedDeviceViewModel) || ((AttachedDeviceViewModel)dev).Parent is VirtualNetworkDeviceViewModel) || _vm.SelectedDevices.Where(dev => !(dev is VirtualNetworkDeviceViewModel)).Any(dev => dev is AttachedDeviceViewModel));
		}

		private void DoRemoveCommand(object parameter)
		{
			IList<IManagedDevice> normalDevices = new List<IManagedDevice>();
			IList<IManagedDevice> attachedDevices = new List<IManagedDevice>();

			var selectedItems = _vm.SelectedDevices;
			foreach (var item in selectedItems)
			{
				if (item.ManagedDevice != null)
				{
					// Non-attached devices, attached devices under the virtual root, and attached
					// devices whose parent controller is also selected take the full removal path;
					// the last case lets a device leave together with its selected parent.
					if (((item is AttachedDeviceViewModel) == false) || (((AttachedDeviceViewModel)item).Parent is VirtualNetworkDeviceViewModel) || (selectedItems.Contains(((AttachedDeviceViewModel)item).Parent)))
					{
						if (!normalDevices.Contains(item.ManagedDevice))
						{
							normalDevices.Add(item.ManagedDevice);
							continue;
						}
					}
				}

				// Attached items whose parent stays in the tree are removed only as devices,
				// without layout cleanup.
				if (item is AttachedDeviceViewModel) attachedDevices.Add(item.ManagedDevice);
			}

			if (attachedDevices.Count > 0)
			{
				RemoveVirtualDevice(attachedDevices);
			}

			if (normalDevices.Count > 0)
			{
				RemoveRealDevice(normalDevices);
			}
		}

		private void RemoveRealDevice(IList<IManagedDevice> undevs)
		{
			var undoManager = _vm.UndoRedoManager;
			var systemModel = _vm.SystemModel;
			var layoutEditor = _vm.LayoutEditor;

			// Buses are collected before anything is removed, while the devices still report their
			// bus connections.
			var busses = GetBusses(undevs);
			try
			{
				using (undoManager.CreateTransaction(Strings.ResourceManager.GetString("ProjectSetupTree_RemoveDevices"), Strings.ResourceManager.GetString("ProjectSetupTree_RemoveDevicesDescription")))
				{
					foreach (var layout in layoutEditor.Layouts)
					{
						var elementsToRemove = new List<int>();
						// Indices of elements showing any removed device are gathered per layout,
						// and a removal command is recorded for each layout even when its list is
						// empty.
						for (var j = 0; j < layout.Elements.Count; j++)
						{
							if (layout.Elements[j] is LayoutItem layoutItem)
							{
								foreach (var managedDevice in undevs)
								{
									if (layoutItem.Device == managedDevice.SystemDevice)
									{
										elementsToRemove.Add(j);
										break;
									}
								}
							}
						}

						undoManager.RecordCommand(new RemoveLayoutElementsFromLayoutCommand(systemModel, _vm.DaliManager, layout, elementsToRemove, ApplicationConstants.FocusSetup));
					}

					// Layout elements are recorded first, then the devices, then the buses
					// collected above that the removal left unused.
					undoManager.RecordCommand(new RemoveDeviceCommand(undevs, systemModel));
					undoManager.RecordCommand(new RemoveUnusedBussesCommand(busses, systemModel, ApplicationConstants.FocusSetup));
				}
			}
			catch (Exception ex)
			{
				// Failures are logged and not rethrown, so the command ends without an error
				// reaching the caller.
				LogManager.GetLogger("remove tree item", "DoRemoveCommand").Error(Strings.ResourceManager.GetString("ProjectSetupTree_RemoveDevicesError"), ex);
			}
		}

		private static List<IBus> GetBusses(IEnumerable<IManagedDevice> undevs)
		{
			var busses = new List<IBus>();

			foreach (var undev in undevs)
			{
				var systemDevice = undev.SystemDevice;
				if (systemDevice == null)
					continue;

				foreach (var busInterface in systemDevice.BusInterfaces)
				{
					// Only DMX master and slave interfaces and DALI line input and output
					// interfaces count. Each bus is listed once even when several removed devices
					// share it, and devices without a system device are skipped.
					if (busInterface.Type.Equals(DmxSlaveBusInterface.Type) || busInterface.Type.Equals(DmxMasterBusInterface.Type) || busInterface.Type.Equals(DaliLineInputBusInterface.Type) || busInterface.Type.Equals(DaliLineOutputBusInterface.Type))
					{
						var bus = busInterface.BusConnection?.Bus;
						if (bus != null && !busses.Contains(bus))
						{
							busses.Add(bus);
						}
					}
				}
			}

			return busses;
		}
	}
}
