/*
 * Base for design-time blocks bound to one device's functional interface of type TInterface. The
 * target id, a Guid string, selects a managed device from the devices manager; setting
 * ManagedDevice moves the LiveDeviceChanged subscription and calls O. The repository's add and
 * remove events bind or clear the current interface, and a connection-based live interface on that
 * interface reports connects to V and disconnects to S. Subclasses react through the empty virtual
 * hooks, and OnDestroy detaches from the current live interface, the repository and the managed
 * device.
 */
using System;
using System.Collections.Generic;
using Torverex.Contracts.Internal.Common;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces;
using Torverex.Devices.Interfaces;
using SympholightCore.Workflow.Model;

namespace A
{
	internal abstract class VLX<TInterface> : TargetBasedDesignTimeBlock where TInterface : IFunctionalInterface
	{
		/// <summary>
		/// Repository whose InterfaceAdded and InterfaceRemoved events are subscribed in both
		/// constructors and dropped in OnDestroy.
		/// </summary>
		protected readonly IFunctionalInterfaceRepository<TInterface> E;

		protected readonly FunctionalInterfaceProvider hm;

		private readonly IDevicesManager devicesManager;

		/// <summary>
		/// Interface currently bound; null until N sets it or a matching InterfaceAdded arrives,
		/// and cleared again when that interface is removed.
		/// </summary>
		private IFunctionalInterface currentInterface;

		private IManagedDevice managedDevice;

		public IManagedDevice ManagedDevice
		{
			get
			{
				return this.managedDevice;
			}
			// Unsubscribes from the old device before switching and subscribes to the new one, so
			// one device at most feeds OnLiveDeviceChanged; O then receives both devices even when
			// they are the same or both null.
			private set
			{
				IManagedDevice oldDevice = this.managedDevice;
				if (this.managedDevice != null)
				{
					this.managedDevice.LiveDeviceChanged -= OnLiveDeviceChanged;
				}
				this.managedDevice = value;
				if (this.managedDevice != null)
				{
					this.managedDevice.LiveDeviceChanged += OnLiveDeviceChanged;
				}
				O(oldDevice, this.managedDevice);
			}
		}

		protected TInterface FunctionalInterface => (TInterface)currentInterface;

		protected virtual void O(IManagedDevice oldDevice, IManagedDevice newDevice)
		{
		}

		/// <summary>
		/// Base teardown runs first, then the block stops listening to the live interface, the
		/// repository and the managed device; the fields themselves keep their values.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
			IConnectionBasedLiveInterface connectionBasedLiveInterface = currentInterface?.LiveInterface as IConnectionBasedLiveInterface;
			if (connectionBasedLiveInterface != null)
			{
				connectionBasedLiveInterface.IsConnectedChanged -= OnIsConnectedChanged;
			}
			E.InterfaceAdded -= OnInterfaceAdded;
			E.InterfaceRemoved -= OnInterfaceRemoved;
			if (this.managedDevice != null)
			{
				this.managedDevice.LiveDeviceChanged -= OnLiveDeviceChanged;
			}
		}

		/// <summary>
		/// Rebinds the block: detaches connection events from the old live interface, stores the
		/// new interface, calls W with old and new, then attaches to the new live interface if it
		/// is connection based, so W runs before that subscription exists; null is accepted and
		/// simply unbinds.
		/// </summary>
		protected void N(TInterface functionalInterface)
		{
			IConnectionBasedLiveInterface connectionBasedLiveInterface = currentInterface?.LiveInterface as IConnectionBasedLiveInterface;
			if (connectionBasedLiveInterface != null)
			{
				connectionBasedLiveInterface.IsConnectedChanged -= OnIsConnectedChanged;
			}
			// Cast through object so the stored IFunctionalInterface can be handed to W as
			// TInterface.
			TInterface previousInterface = (TInterface)(object)currentInterface;
			currentInterface = functionalInterface;
			W(previousInterface, functionalInterface);
			connectionBasedLiveInterface = (currentInterface?.LiveInterface as IConnectionBasedLiveInterface);
			if (connectionBasedLiveInterface != null)
			{
				connectionBasedLiveInterface.IsConnectedChanged += OnIsConnectedChanged;
			}
		}

		/// <summary>
		/// A non-empty id is parsed as a Guid, so a malformed one throws FormatException, and
		/// looked up among the manager's interfaces; an empty id or a missing manager clears
		/// ManagedDevice.
		/// </summary>
		protected override void OnTargetIdChanged(string oldTargetId, string newTargetId)
		{
			base.OnTargetIdChanged(oldTargetId, newTargetId);
			if (!string.IsNullOrEmpty(newTargetId) && devicesManager != null)
			{
				IManagedInterface[] interfaces = devicesManager.GetInterfaces();
				Guid targetGuid = new Guid(newTargetId);
				// An id with no matching device leaves ManagedDevice null.
				ManagedDevice = FindManagedDevice(targetGuid, new List<IManagedDevice>(interfaces));
			}
			else
			{
				ManagedDevice = null;
			}
		}

		protected virtual void W(TInterface oldInterface, TInterface newInterface)
		{
		}

		protected virtual void Q(TInterface functionalInterface)
		{
		}

		protected virtual void I(TInterface functionalInterface)
		{
		}

		protected virtual void V(TInterface functionalInterface)
		{
		}

		protected virtual void S(TInterface functionalInterface)
		{
		}

		protected virtual void H(ILiveDevice oldDevice, ILiveDevice newDevice)
		{
		}

		private void OnLiveDeviceChanged(object sender, ValueChangedEventArgs<ILiveDevice> args)
		{
			H(args.OldValue, args.NewValue);
		}

		/// <summary>
		/// Binds an added interface only when its Device equals the managed device's SystemDevice;
		/// with no managed device, an interface whose Device is null also matches. Q runs only when
		/// the interface has a connection-based live interface, and W is not called on this path.
		/// </summary>
		private void OnInterfaceAdded(object sender, ValueEventArgs<TInterface> args)
		{
			if (ManagedDevice?.SystemDevice == args.Value.Device)
			{
				currentInterface = args.Value;
				IConnectionBasedLiveInterface liveInterface = currentInterface.LiveInterface as IConnectionBasedLiveInterface;
				if (liveInterface != null)
				{
					liveInterface.IsConnectedChanged += OnIsConnectedChanged;
					Q(FunctionalInterface);
				}
			}
		}

		private void OnInterfaceRemoved(object sender, ValueEventArgs<TInterface> args)
		{
			if ((object)args.Value == currentInterface)
			{
				IConnectionBasedLiveInterface connectionBasedLiveInterface = currentInterface?.LiveInterface as IConnectionBasedLiveInterface;
				if (connectionBasedLiveInterface != null)
				{
					connectionBasedLiveInterface.IsConnectedChanged -= OnIsConnectedChanged;
				}
				currentInterface = null;
				I(args.Value);
			}
		}

		/// <summary>
		/// V runs on connect and S on disconnect, each with the interface bound when the event
		/// arrives.
		/// </summary>
		private void OnIsConnectedChanged(object sender, ValueChangedEventArgs<bool> args)
		{
			if (args.NewValue)
			{
				V(FunctionalInterface);
			}
			else
			{
				S(FunctionalInterface);
			}
		}

		/// <summary>
		/// Linear scan returning the first device whose SystemDevice ID equals the Guid, or null;
		/// devices without a SystemDevice are skipped. For devices with IDs A, B, B, a search for B
		/// returns the second entry.
		/// </summary>
		private static IManagedDevice FindManagedDevice(Guid deviceId, IReadOnlyList<IManagedDevice> devices)
		{
			IManagedDevice result = null;
			for (int i = 0; i < devices.Count; i++)
			{
				IManagedDevice device = devices[i];
				if (device.SystemDevice != null && ((IAttributedElement)device.SystemDevice).ID == deviceId)
				{
					result = device;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// All three services are required, and the repository is subscribed before the target
		/// lookup. Here targetId is parsed without an empty check, so null or empty throws; O is
		/// invoked from this constructor, so an override runs before the subclass constructor body.
		/// </summary>
		protected VLX(IDesignTimeWorkflowModel model, IBlockType blockType, string targetId, double left, double top, Guid blockId, Guid id, WorkflowScheduleModes scheduleMode, Guid tabId, IDevicesManager devicesManager, FunctionalInterfaceProvider interfaceProvider, IFunctionalInterfaceRepository<TInterface> repository)
			: base(model, blockType, targetId, left, top, blockId, id, scheduleMode, tabId)
		{
			if (devicesManager == null)
			{
				throw new ArgumentNullException(UPJ.E(6122));
			}
			if (interfaceProvider == null)
			{
				throw new ArgumentNullException(UPJ.E(6151));
			}
			if (repository == null)
			{
				throw new ArgumentNullException(UPJ.E(6186));
			}
			this.devicesManager = devicesManager;
			hm = interfaceProvider;
			E = repository;
			E.InterfaceAdded += OnInterfaceAdded;
			E.InterfaceRemoved += OnInterfaceRemoved;
			IManagedInterface[] interfaces = devicesManager.GetInterfaces();
			ManagedDevice = FindManagedDevice(new Guid(targetId), new List<IManagedDevice>(interfaces));
		}

		/// <summary>
		/// Same checks and wiring as the other constructor, but it also takes a label, declares id
		/// before blockId, and leaves ManagedDevice null when targetId is null or empty.
		/// </summary>
		protected VLX(IDesignTimeWorkflowModel model, IBlockType blockType, string targetId, string label, double left, double top, Guid id, Guid blockId, WorkflowScheduleModes scheduleMode, Guid tabId, IDevicesManager devicesManager, FunctionalInterfaceProvider interfaceProvider, IFunctionalInterfaceRepository<TInterface> repository)
			: base(model, blockType, targetId, label, left, top, id, blockId, scheduleMode, tabId)
		{
			if (devicesManager == null)
			{
				throw new ArgumentNullException(UPJ.E(6122));
			}
			if (interfaceProvider == null)
			{
				throw new ArgumentNullException(UPJ.E(6151));
			}
			if (repository == null)
			{
				throw new ArgumentNullException(UPJ.E(6186));
			}
			this.devicesManager = devicesManager;
			hm = interfaceProvider;
			E = repository;
			E.InterfaceAdded += OnInterfaceAdded;
			E.InterfaceRemoved += OnInterfaceRemoved;
			IManagedInterface[] interfaces = devicesManager.GetInterfaces();
			ManagedDevice = (string.IsNullOrEmpty(targetId) ? null : FindManagedDevice(new Guid(targetId), interfaces));
		}
	}
}
