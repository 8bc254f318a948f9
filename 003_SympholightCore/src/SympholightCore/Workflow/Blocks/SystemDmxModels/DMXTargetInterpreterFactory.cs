using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Interfaces.Dmx.Topology;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.SystemDmxModels
{
	/// <summary>
	/// Abstract base class for DMX Heads factory.
	/// </summary>
	/// <remarks>
	/// This class is used to load the system blocks of a specified type into the workflow design.
	/// </remarks>
	internal abstract class DMXTargetInterpreterFactory : DesignTimeBlockFactory
	{
		#region Private Members

		/// <summary>
		/// The workflow model in which the blocks of this factory are to be created.
		/// </summary>
		private readonly IDesignTimeWorkflowModel m_targetModel;

		/// <summary>
		/// The synchronization target to ensure that interaction with device objects doesn't happen in multiple threads.
		/// </summary>
		private readonly ISynchronizationTarget m_synchronizationTarget;

		/// <summary>
		/// Devices of this factory's types that currently have a target instance in the model; a
		/// device is added at most once and removed together with its target.
		/// </summary>
		private readonly List<ISystemDevice> m_associatedDevices;

		private readonly List<ISystemDeviceType> m_deviceTypes;

		/// <summary>
		/// Read-only view over m_associatedDevices, so it always reflects later additions and
		/// removals without being rebuilt.
		/// </summary>
		private readonly ReadOnlyCollection<ISystemDevice> m_devices;
		private readonly ReadOnlyCollection<ISystemDeviceType> m_typesReadOnly;

		#endregion

		//========================================================================================
		//  PROTECTED INTERFACE
		//========================================================================================
		#region Protected Interface

		protected DMXTargetInterpreterFactory(IBlockType interpreterType,
		                                      IDevicesManager devicesManager,
		                                      SystemDmxModel model,
		                                      IEnumerable<ISystemDeviceType> deviceTypes,
		                                      IDesignTimeWorkflowModel targetModel,
		                                      ISynchronizationTarget synchronizationTarget,
		                                      HierarchyElement hierarchyInfo)
			: base(interpreterType, hierarchyInfo)
		{
			// Both are checked before any field is set because the initial device scan below
			// already uses them.
			if (targetModel == null)
			{
				throw new ArgumentNullException(nameof(targetModel));
			}

			if (synchronizationTarget == null)
			{
				throw new ArgumentNullException(nameof(synchronizationTarget));
			}

			this.m_associatedDevices = new List<ISystemDevice>();
			this.m_devices = this.m_associatedDevices.AsReadOnly();

			// The device types are copied, so later changes to the caller's sequence do not change
			// which devices this factory offers.
			this.m_deviceTypes = new List<ISystemDeviceType>(deviceTypes);
			this.m_typesReadOnly = this.m_deviceTypes.AsReadOnly();

			SystemModel = model.Model;
			DevicesManager = devicesManager;
			this.m_targetModel = targetModel;
			this.m_synchronizationTarget = synchronizationTarget;

			// Interfaces that already exist are offered as targets before the change events are
			// subscribed, so only later changes arrive through the handlers.
			OnDevicesChanged(new List<IManagedDevice>(devicesManager.GetInterfaces()));

			// Both manager events go to the same handler, which only reacts to Add and Replace;
			// removals reach this factory through SystemModelChanged instead.
			devicesManager.EndpointDevicesChanged       += OnDevicesChanged;
			devicesManager.InterfacesChanged            += OnDevicesChanged;

			model.DeviceRenamed             += OnDeviceRenamed;
			model.SystemModelChanged        += OnSystemModelChanged;
			model.AttributeValueChanged     += OnAttributeValueChanged;
		}

		/// <summary>
		/// Implements the actual creation of the block.
		/// </summary>
		/// <param name="targetModel">The target model into which the block will be inserted.</param>
		/// <param name="blockId">The block ID, which contains the GUID of the corresponding device.</param>
		/// <param name="left">The horizontal position of the block in the design.</param>
		/// <param name="top">The vertical position of the block in the design.</param>
		/// <param name="instanceGuid">A GUID passed on to the created block.</param>
		/// <param name="parentGuid">A GUID passed on to the created block.</param>
		/// <param name="scheduleMode">The schedule determining how to run this block.</param>
		/// <param name="scheduleId">An scheduler ID.</param>
		/// <returns></returns>
		protected abstract IDesignTimeBlock CreatePhysicalBlock(IDesignTimeWorkflowModel targetModel,
		                                                        string blockId,
		                                                        double left,
		                                                        double top,
		                                                        Guid instanceGuid,
		                                                        Guid parentGuid,
		                                                        WorkflowScheduleModes scheduleMode,
		                                                        Guid scheduleId);

		#endregion

		#region Public Interface

		#region Public Interface for IBlockFactory

		/// <summary>
		/// Indicates that instance-based block creation is supported, e.g. to create system or motion blocks.
		/// </summary>
		public override bool CreatesInstanceBasedBlocks => true;

		#endregion

		/// <summary>
		/// Returns null when no associated device has this design-time ID; only devices that
		/// already have a target instance are searched.
		/// </summary>
		public IBusInterface FindSoleTargetedInterface(string designTimeID, IBusInterfaceType interfaceType)
		{
			IBusInterface result = null;
			ISystemDevice device = null;
			for (int deviceIndex = 0; deviceIndex < this.Devices.Count; deviceIndex++)
			{
				var current = this.Devices[deviceIndex];

				// The design-time ID is the device GUID in its default string form, so an ID
				// formatted any other way finds nothing.
				if (current.ID.ToString() == designTimeID)
				{
					device = current;
					break;
				}
			}
			if (device != null)
			{
				result = device.FindSoleInterface(interfaceType);
			}
			return result;
		}

		/// <summary>
		/// Returns null, not an empty collection, when the design-time ID matches no associated
		/// device.
		/// </summary>
		public ReadOnlyCollection<IBusInterface> FindTargetedInterfaces(string designTimeID, IBusInterfaceType interfaceType)
		{
			ReadOnlyCollection<IBusInterface> result = null;
			var device = GetDevice(designTimeID);
			if (device != null)
			{
				result = device.GetInterfaces(interfaceType);
			}
			return result;
		}

		#endregion

		#region Protected Interface

		/// <summary>
		/// Gets the read only collection of devices.
		/// </summary>
		/// <value>A read only collection of devices.</value>
		public ReadOnlyCollection<ISystemDevice> Devices => this.m_devices;

		/// <summary>
		/// Gets the read only collection of device types associated to this target interpreter.
		/// </summary>
		/// <value>A read only collection of device types.</value>
		public ReadOnlyCollection<ISystemDeviceType> DeviceTypes => this.m_typesReadOnly;

		/// <summary>
		/// Gets the system model that contains the live devices.
		/// </summary>
		protected ISystemModel SystemModel { get; }

		/// <summary>
		/// Gets the devices manager.
		/// </summary>
		protected IDevicesManager DevicesManager { get; }

		/// <summary>
		/// Returns null when the device is unknown or has no live device, so a block can still be
		/// created for hardware that is not connected.
		/// </summary>
		protected internal string FindHardwareIDBySystemDeviceID(string systemDeviceID)
		{
			var managedDevice = GetManagedDevice(systemDeviceID);
			if (managedDevice == null)
			{
				return null;
			}
			return managedDevice.LiveDevice?.GetIdentifierString();
		}

		/// <summary>
		/// Gets the device with the specified design-time ID.
		/// </summary>
		/// <param name="designTimeID">Design-time ID to get the device for.</param>
		/// <returns>Device with specified design-time ID, or null if the device could not be found.</returns>
		protected ISystemDevice GetDevice(string designTimeID)
		{
			ISystemDevice result = null;

			for (int deviceIndex = 0; deviceIndex < this.Devices.Count; deviceIndex++)
			{
				var current = this.Devices[deviceIndex];

				if (current.ID.ToString() == designTimeID)
				{
					result = current;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Gets the managed device for the specified system device instance.
		/// </summary>
		/// <param name="device">Device to get the managed device for.</param>
		/// <returns>Managed device for the specified system device instance.</returns>
		protected IManagedDevice GetManagedDevice(ISystemDevice device)
		{
			return DevicesManager.GetManagedDevice(device);
		}

		/// <summary>
		/// Create a target instance ready to be added to the block model.
		/// </summary>
		/// <param name="device">The device.</param>
		/// <returns>A target instance ready to be added to the block model.</returns>
		protected virtual TargetInstance CreateTargetInstance(IManagedDevice device)
		{
			string hardwareID = null;
			if (device.LiveDevice != null)
			{
				hardwareID = device.LiveDevice.GetIdentifierString();
			}
			var deviceConfiguration = device.SystemDevice;
			var treeHierarchy = new HierarchyElement(this.VisualHierarchy);
			// Falls back to the block type's display name when the configured device has no name.
			var targetName = deviceConfiguration.Name ?? this.ManufacturedType.DisplayName;
			treeHierarchy.DisplayName = targetName;
			return new TargetInstance(deviceConfiguration.ID.ToString(),
			                                     hardwareID,
			                                     targetName,
			                                     deviceConfiguration.Type.DisplayName,
			                                     this.ManufacturedType,
			                                     treeHierarchy,
			                                     device.SystemDeviceID);
		}

		/// <summary>
		/// Determines whether the device should be automatically interpreted as a block type in the creation target list.
		/// </summary>
		/// <param name="device">Device being considered in the list.</param>
		/// <returns><c>true</c> if the device should be automatically added to the target list; otherwise, <c>false</c>.</returns>
		/// <remarks>
		/// Whether the object is to be interpreted as a block type typically depends on properties of the device and/or the device type.
		/// </remarks>
		protected virtual bool ShouldInterpretDevice(ISystemDevice device)
		{
			return true;
		}
		protected virtual void OnAttributeValueChanged(IAttributeAccessorBase attribute)
		{
		}

		protected void OnDeviceBusInterfacesAdded(ISystemDevice device)
		{
			// Runs on the synchronization target, so that device objects are not touched from the
			// thread that raised the attribute change.
			m_synchronizationTarget.ExecuteSynchronized(() => OnDevicesChanged(GetManagedDevice(device)));
		}

		protected void OnDeviceBusInterfacesRemoved(ISystemDevice device)
		{
			m_synchronizationTarget.ExecuteSynchronized(() => OnDevicesRemoved(device));
		}

		internal IManagedDevice GetManagedDevice(string designTimeID)
		{
			IManagedDevice result = null;

			var device = GetDevice(designTimeID);
			if (device != null)
			{
				result = DevicesManager.GetManagedDevice(device);
			}

			return result;
		}
		#endregion

		#region Internal Interface

		#region Internal Interface for IBlockFactory

		/// <summary>
		/// Creates a block of this type with the specified ID and position.
		/// </summary>
		/// <param name="targetModel">The target model into which the block will be inserted.</param>
		/// <param name="blockId">The block ID, which contains the GUID of the corresponding device.</param>
		/// <param name="left">The horizontal position of the block in the design.</param>
		/// <param name="top">The vertical position of the block in the design.</param>
		/// <param name="instanceGuid">A GUID passed on to the created block.</param>
		/// <param name="parentGuid">A GUID passed on to the created block.</param>
		/// <param name="scheduleMode">The schedule determining how to run this block.</param>
		/// <param name="scheduleId">An sceduler ID.</param>
		/// <returns>A new block of this type.</returns>
		internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel targetModel,
		                                                  string blockId,
		                                                  double left,
		                                                  double top,
		                                                  Guid instanceGuid,
		                                                  Guid parentGuid,
		                                                  WorkflowScheduleModes scheduleMode,
		                                                  Guid scheduleId)
		{
			// The display name is only overridden when the block ID parses as a GUID of a device
			// in the system model; otherwise the block keeps the name it was created with.
			var result = CreatePhysicalBlock(targetModel, blockId, left, top, instanceGuid, parentGuid, scheduleMode, scheduleId);

			if (result != null && Guid.TryParse(blockId, out var systemDeviceID))
			{
				if (SystemModel.GetDevice(systemDeviceID) is ISystemDevice device)
				{
					result.DisplayName = device.Type.DisplayName;
				}
			}

			return result;
		}

		private void OnSystemModelChanged(object sender, ListChangedEventArgs<ISystemDevice> e)
		{
			switch (e.Action)
			{
				case ListAction.Add:
					m_synchronizationTarget.ExecuteSynchronized(() => OnDevicesChanged(e.NewItems));
					break;

				case ListAction.Remove:
					m_synchronizationTarget.ExecuteSynchronized(() => OnDevicesRemoved(e.OldItems));
					break;

				// A replace only removes the old devices here; the new items are expected to
				// arrive through the devices manager's Replace event.
				case ListAction.Replace:
					m_synchronizationTarget.ExecuteSynchronized(() =>
					{
						if (e.OldItems != null)
						{
							OnDevicesRemoved(e.OldItems);
						}
					});
					break;

				case ListAction.Clear:
					m_synchronizationTarget.ExecuteSynchronized(OnClear);
					break;
			}
		}
		/// <summary>
		/// Only Add and Replace are handled; Remove and Clear from the devices manager are ignored
		/// here.
		/// </summary>
		private void OnDevicesChanged(object sender, ListChangedEventArgs<IManagedDevice> e)
		{
			switch (e.Action)
			{
				case ListAction.Add:
				case ListAction.Replace:
					m_synchronizationTarget.ExecuteSynchronized(() => OnDevicesChanged(e.NewItems));
					break;
			}
		}
		private void OnDeviceRenamed(object sender, DeviceRenamedEventArgs e)
		{
			// Only the first target whose ID matches and whose name differs is renamed; a rename
			// to the same name does nothing.
			if (this.m_targetModel.AvailableTargetInstances.TryGetValue(ManufacturedType, out var targets))
			{
				for (int i = 0; i < targets.Count; i++)
				{
					var target = targets[i];
					if (e.Id.ToString() == target.Id && target.DisplayName != e.Name)
					{
						target.DisplayName = e.Name;
						OnTargetInstanceRenamed(target, target.DisplayName);
						break;
					}
				}
			}
		}

		private void OnAttributeValueChanged(object sender, AttributeValueChangedEventArgs e)
		{
			OnAttributeValueChanged(e.Attribute);
		}

		#endregion

		#endregion

		#region Private Interface

		/// <summary>
		/// Invoked when devices are added to the current design.
		/// </summary>
		/// <param name="addedDevices">Newly added devices.</param>
		private void OnDevicesChanged(IList<IManagedDevice> addedDevices)
		{
			for (int i = 0; i < addedDevices.Count; i++)
			{
				var current = addedDevices[i];
				// Devices that are not marked to be shown are never offered as targets.
				if (current.IsShowElement)
				{
					OnDevicesChanged(current);
				}
			}
		}

		private void OnDevicesChanged(IManagedDevice managedDevice)
		{
			for (int i = 0; i < this.m_deviceTypes.Count; i++)
			{
				// Comparing with the null-propagated type means a null managed device or system
				// device matches no type and adds nothing.
				if (this.m_deviceTypes[i] == managedDevice?.SystemDevice?.Type)
				{
					// Skipping devices already associated keeps a device from getting a second
					// target instance when Add and Replace events repeat it.
					if (managedDevice == null || this.m_associatedDevices.Contains(managedDevice.SystemDevice) || !ShouldInterpretDevice(managedDevice.SystemDevice))
					{
						break;
					}
					// The device is recorded before its target is created, so OnDevicesRemoved and
					// OnClear later find and remove that target.
					this.m_associatedDevices.Add(managedDevice.SystemDevice);
					var targetInstance = CreateTargetInstance(managedDevice);
					this.m_targetModel.AddTargetInstance(ManufacturedType, targetInstance);
					break;
				}
			}

			// This update runs even for devices already associated or of another type, so existing
			// blocks pick up the hardware ID once the live device appears.
			var hardwareId = managedDevice?.LiveDevice?.GetIdentifierString();
			if (!string.IsNullOrEmpty(hardwareId))
			{
				// Blocks store the system device GUID as their target ID, so they are matched by
				// that string.
				var oldTargetId = managedDevice.SystemDeviceID.ToString();
				foreach (var block in m_targetModel.GetBlocksByType(ManufacturedType))
				{
					if (block.TargetId == oldTargetId)
					{
						block.HardwareId = hardwareId;
					}
				}
			}
		}

		/// <summary>
		/// Invoked when devices are added to the current design.
		/// </summary>
		/// <param name="addedDevices">Newly added devices.</param>
		private void OnDevicesChanged(IList<ISystemDevice> addedDevices)
		{
			foreach (var device in addedDevices)
			{
				OnDevicesChanged(GetManagedDevice(device));
			}
		}

		private void OnDevicesRemoved(IList<ISystemDevice> removedDevices)
		{
			for (int i = 0; i < removedDevices.Count; i++)
			{
				var current = removedDevices[i];
				OnDevicesRemoved(current);
			}
		}

		private void OnDevicesRemoved(ISystemDevice device)
		{
			// The target is only removed if this factory had associated the device, so removals of
			// unrelated devices are ignored.
			if (this.m_associatedDevices.Remove(device))
			{
				this.m_targetModel.RemoveTargetInstance(ManufacturedType, device.ID.ToString());
			}
		}

		private void OnClear()
		{
			for (int i = 0; i < this.m_associatedDevices.Count; i++)
			{
				// All targets are removed before the list is cleared, because their IDs are read
				// from the list.
				this.m_targetModel.RemoveTargetInstance(ManufacturedType, this.m_associatedDevices[i].ID.ToString());
			}
			this.m_associatedDevices.Clear();
		}

		/// <summary>
		/// Called after a target is renamed in the SystemModel.
		/// </summary>
		/// <param name="target">Target being renamed.</param>
		/// <param name="name">New name of target.</param>
		private static void OnTargetInstanceRenamed(TargetInstance target, string name)
		{
			// Only the tree entry is renamed; the target's display name has already been set by
			// the caller.
			target.TreeHierarchy.DisplayName = name;
		}

		#endregion
	}
}
