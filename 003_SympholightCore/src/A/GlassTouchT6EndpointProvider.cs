/*
 * Links the six-button GlassTouch block type to the designer by passing the T6 block type and a
 * shared hierarchy template to the HYS base. When a block is created, CreateModel builds a
 * GlassTouchT6DesignTimeBlock and picks its picture with GenerateBestImageFileName from the block
 * name. When a managed device is modelled, GetModel wraps it in a TargetInstance under a new
 * hierarchy element built from that template and named after ManufacturedType.
 */
using Torverex.Contracts.Internal.Common;
using Torverex.Contracts.Internal.Common.Security;
using Torverex.Contracts.Internal.Configuration.Types.Devices;
using Torverex.Contracts.Internal.Devices.Interfaces.Notifications;
using Torverex.Contracts.Internal.Scripting.Compatibility;
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Sections.Monitoring;
using Torverex.Devices.Contracts.Internal.Configuration.Sections.Properties;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.States;
using Torverex.Modbus.Internal.Configuration.Modbus;
using Newtonsoft.Json;
using SympholightCore.Workflow.Blocks.Endpoints.Control;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.xaml_cs.Workflow.User_Controls;
using System;
using System.Collections.Generic;

namespace A
{
	internal sealed class GlassTouchT6EndpointProvider : HYS
	{
		public GlassTouchT6EndpointProvider(IDevicesManager devicesManager, SAM panel, IEnumerable<ISystemDeviceType> systemDeviceTypes, IDesignTimeWorkflowModel workflowModel, ISynchronizationTarget workflowModelScope)
			: base(GlassTouchT6Block.Type, devicesManager, panel, systemDeviceTypes, workflowModel, workflowModelScope, _hierarchyElement)
		{
		}

		/// <summary>
		/// Static, so it is initialized before the first instance is constructed. That is why it
		/// can be passed to the base constructor even though it is declared below it.
		/// </summary>
		private static readonly HierarchyElement _hierarchyElement = new HierarchyElement(OPS.K(17324), OPS.K(119991), 100, 18, string.Empty, OPS.K(120020), hasControl: true, isGroupingNode: true, isEditableNode: false);

		protected override IDesignTimeBlock CreateModel(IDesignTimeWorkflowModel workflowModel, string name, double top, double left, Guid identifier, Guid position, WorkflowScheduleModes schedMode, Guid scopeId)
		{
			return new GlassTouchT6DesignTimeBlock(workflowModel, name, GenerateBestImageFileName(name), top, left, identifier, position, schedMode, scopeId);
		}

		protected override TargetInstance GetModel(IManagedDevice device)
		{
			// The null-conditional makes this null instead of throwing when LiveDevice is null;
			// TargetInstance then receives null as its identifier string.
			string identifierString = device.LiveDevice?.GetIdentifierString();
			// DisplayName is set on a new element built from the template, not on the static
			// field, so the shared template keeps its own display name for every later device.
			HierarchyElement root = new HierarchyElement(_hierarchyElement)
			{
				DisplayName = ManufacturedType.DisplayName
			};
			// The device's system ID is passed twice: once as a string and once as SystemDeviceID.
			return new TargetInstance(device.SystemDevice.ID.ToString(), identifierString, device.DisplayName, device.SystemDevice.Type.DisplayName, ManufacturedType, root, device.SystemDeviceID);
		}
	}
}
