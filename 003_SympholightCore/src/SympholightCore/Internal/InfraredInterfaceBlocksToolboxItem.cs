/*
 * Offers the generic IR interface block in the block toolbox: the factory base gets the IR block
 * type and a static hierarchy entry, and each placed block becomes a
 * GlassTouchInfraredDesignTimeBlock. When a block is created, its target id is read as a Guid and
 * matched against the show's devices to find the live hardware identifier, which may be null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;

using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Model;

using WorkflowResources = SympholightCore.Properties.Resources;

namespace SympholightCore.Internal
{
	/// <summary>
	/// This Block Toolbox item represents a generic interface to IR device control system.
	/// </summary>
	internal sealed class InfraredInterfaceBlocksToolboxItem : DeviceTargetBlockFactory
	{
		/// <summary>
		/// Shared by every instance; per-device entries copy it rather than change it.
		/// </summary>
		private static readonly HierarchyElement blockHierarchyElement = new HierarchyElement("Interfaces", "Generic IR Interface", 100, 24, string.Empty, "Screens", true, true, false);

		public InfraredInterfaceBlocksToolboxItem(IDevicesManager devicesManager, WorkflowModelReferenceObserver container, IEnumerable<ISystemDeviceType> deviceTypes, IDesignTimeWorkflowModel owner, Torverex.Contracts.Internal.Threading.ISynchronizationTarget dispatcher) :
				 base(GlassTouchInfraredBlock.Type, devicesManager, container, deviceTypes, owner, dispatcher, blockHierarchyElement)
		{
		}

		protected override IDesignTimeBlock CreateTargetBlock(IDesignTimeWorkflowModel createdModel, string targetId, double posX, double posY, Guid tabView, Guid blocklId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
		{
			// The hardware id is looked up when the block is created, so a block whose device has
			// no live match is created with null.
			return new GlassTouchInfraredDesignTimeBlock(createdModel, targetId, GetHardwareIdentifier(targetId), posX, posY, tabView, blocklId, scheduleMode, scheduleInstance);
		}

		private TargetInstance OnCreateLiveDevicesTargetInstance(IManagedDevice device)
		{
			string hardwareId = device.LiveDevice?.GetIdentifierString();

			// A new element copied from the static one, so renaming it to the device type's
			// display name leaves the shared entry unchanged.
			HierarchyElement hierarchy = new HierarchyElement(blockHierarchyElement) { DisplayName = device.DeviceType.DisplayName };

			return new TargetInstance(device.SystemDevice.ID.ToString(), hardwareId, device.DisplayName, device.SystemDevice.Type.DisplayName, ManufacturedType, hierarchy, device.SystemDeviceID);
		}

		/// <summary>
		/// The identifier of the live device behind the show's device <paramref name="targetId"/>
		/// names, or null while no live device is matched to it.
		/// </summary>
		private string GetHardwareIdentifier(string targetId)
		{
			Guid id;
			// A targetId that is not a Guid, or a missing devices manager, yields null without
			// searching; otherwise the first show device whose SystemDeviceID equals the Guid is
			// taken.
			IManagedDevice device = Guid.TryParse(targetId, out id) && DevicesManager != null
				? DevicesManager.GetAllDevicesInShow().FirstOrDefault(d => d.SystemDeviceID == id)
				: null;
			// Null when no device matched or the matched device has no LiveDevice.
			return device?.LiveDevice?.GetIdentifierString();
		}
	}
}
