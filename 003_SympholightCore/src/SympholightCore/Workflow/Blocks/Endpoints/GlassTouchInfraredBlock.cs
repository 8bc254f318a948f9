using System;
using System.Collections.Generic;
using Torverex.Base.Utils;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.EBus;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces.EBus;
using Newtonsoft.Json.Linq;
using SympholightCore.Workflow.Blocks.Endpoints.Engine;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Endpoints
{
	/// <summary>Implements the glass touch infrared endpoint block.</summary>
	internal sealed partial class GlassTouchInfraredBlock : LiveDeviceSwitchRuntimeBlock
	{
		private readonly Dictionary<string, RuntimeEventOutPort> _irPorts;
		private readonly RuntimeBlockProperty<bool> _propOnlyTriggerUnknownSignal;
		private IEBusEndpoint _bus;

		/// <summary>IR commands dispatcher.</summary>
		public event EventHandler<InfraredReceivedEventArgs> InfraredCommandReceived;

		#region // Construction, destruction, etc.

		/// <summary>Destroy this instance.</summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
			_UnsubscribeFromInfraredEvent(_bus);
		}

		#endregion

		#region // Runtime behavior

		/// <summary>Internal run method that each overriding class must implement.</summary>
		/// <param name="initiator">Triggering object.</param>
		/// <param name="initiatorDescriptor">Descriptor of <paramref name="initiator"/>.</param>
		/// <param name="remoteInitiator">The remote runtime port that triggered the runtime process.</param>
		/// <param name="waitingForBlocks">If the block must wait for other blocks' execution, it must set this out parameter to a non-null list containing them.</param>
		/// <param name="blockRequestedReschedule">Set to true if the block has requested manually to be rescheduled.</param>
		/// <returns><c>true</c> if block is not blocked by other concurrent blocks.</returns>
		protected override bool RunInternal(object initiator,
			object initiatorDescriptor,
			RuntimePort remoteInitiator,
			out List<RuntimeBlock> waitingForBlocks,
			ref bool blockRequestedReschedule)
		{
			waitingForBlocks = null;
			return false;
		}

		protected override void OnLiveDeviceChanged(ILiveDevice oldTargetDevice, ILiveDevice newTargetDevice)
		{
			base.OnLiveDeviceChanged(oldTargetDevice, newTargetDevice);

			_UnsubscribeFromInfraredEvent(_bus);

			_bus = newTargetDevice as IEBusEndpoint;
			_SubscribeToInfraredEvent(_bus);
		}

		protected override void OnTargetIdChanged(string newTargetId, string oldTargetId)
		{
			_UnsubscribeFromInfraredEvent(_bus);
			base.OnTargetIdChanged(newTargetId, oldTargetId);
			_bus = SourceDevice?.LiveDevice as IEBusEndpoint;
			_SubscribeToInfraredEvent(_bus);
		}
		protected override void OnIsTargetValidChanged(bool isTargetValid)
		{
			base.OnIsTargetValidChanged(isTargetValid);

			if (isTargetValid)
			{
				_bus = SourceDevice?.LiveDevice as IEBusEndpoint;
				_SubscribeToInfraredEvent(_bus);
			}
			else
			{
				_UnsubscribeFromInfraredEvent(_bus);
				_bus = null;
			}
		}

		#endregion

		#region // Port events

		protected override void OnPortCreated(RuntimePort port)
		{
			base.OnPortCreated(port);
			RuntimeEventOutPort bp = port as RuntimeEventOutPort;
			if (bp != null)
			{
				// Every trigger port is keyed by its identifier so that an IR code can be looked
				// up straight from the received data; re-creating a port with the same identifier
				// replaces the entry.
				_irPorts[bp.Identifier] = bp;
			}
		}

		protected override void OnPortRemoved(RuntimePort port)
		{
			base.OnPortRemoved(port);
			RuntimeEventOutPort bp = port as RuntimeEventOutPort;
			if (bp != null)
			{
				_irPorts.Remove(bp.Identifier);
			}
		}
		#endregion

		#region // Reacting to device events

		//	eBusEndpoint devices cannot process two events simutaneously, which means that block internal lock
		//	is not necessary here.

		private void _IrReceived(object sender, EBusEndpointEventArgs e)
		{
			if (Enabled)
			{
				InfraredCommand cmd = new InfraredCommand(e.Data);
				// In the default mode a code with a matching port fires that port and raises no
				// event; a code with no port is dropped.
				if (_propOnlyTriggerUnknownSignal.Value == false)
				{
					RuntimeEventOutPort port;
					// The port identifier is built from the device code and command, so a port
					// matches only when both are equal.
					string id = Model.GlassTouchInfraredBlock.GetIrCodeReceivedIdentifier(cmd.DeviceCode, cmd.Command);

					if (_irPorts.TryGetValue(id, out port))
					{
						port.Trigger();
						return;
					}
				}
				else
				{
					//	Only report the received IR command.
					InfraredCommandReceived?.Invoke(this, new InfraredReceivedEventArgs(cmd));
				}
			}
		}
		#endregion

		#region // Device event subscription / unsubscription

		private void _SubscribeToInfraredEvent(IEBusEndpoint endpoint)
		{
			_UnsubscribeFromInfraredEvent(endpoint);
			// The null check is made on the _bus field, not on the parameter, so callers must pass
			// _bus.
			if (_bus != null)
			{
				endpoint.InfraredReceived += _IrReceived;
			}
		}

		private void _UnsubscribeFromInfraredEvent(IEBusEndpoint endpoint)
		{
			if (_bus != null)
			{
				endpoint.InfraredReceived -= _IrReceived;
			}
		}

		#endregion
	}
}
