using System;
using System.Collections.Generic;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.EBus;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Endpoints
{
	/// <summary>
	/// The constructor half of the GlassTouch IR interface runtime block: it follows the panel (an
	/// EBus endpoint) of its target device; its per-command event outputs are collected as the
	/// ports are created, and in configuration mode a received command is reported instead of
	/// fired.
	/// </summary>
	internal sealed partial class GlassTouchInfraredBlock
	{
		public GlassTouchInfraredBlock(RuntimeWorkflowModel workflowModel,
			INotifyInitialized initializedNotifier,
			IBlockType blockType,
			IDevicesManager devicesManager,
			Guid id,
			object parameters,
			WorkflowScheduleModes scheduleMode,
			Guid parentId,
			Guid targetId)
			: base(workflowModel, initializedNotifier, blockType, devicesManager, id, parameters, scheduleMode, parentId, targetId)
		{
			_irPorts = new Dictionary<string, RuntimeEventOutPort>();
			foreach (var port in Ports)
			{
				if (port is RuntimeEventOutPort eventPort)
				{
					_irPorts[eventPort.Identifier] = eventPort;
				}
			}
			_propOnlyTriggerUnknownSignal = (RuntimeBlockProperty<bool>)GetProperty(Model.GlassTouchInfraredBlock.ConfigurationModeEnabled.Identifier);
			_bus = SourceDevice?.LiveDevice as IEBusEndpoint;
			_SubscribeToInfraredEvent(_bus);
		}
	}
}
