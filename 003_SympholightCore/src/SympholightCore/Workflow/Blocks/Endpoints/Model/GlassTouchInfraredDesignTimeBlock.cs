using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using SympholightCore.Internal;
using SympholightCore.Workflow.Blocks.Endpoints.Engine; // InfraredCommand
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Persistence;

namespace SympholightCore.Workflow.Blocks.Endpoints.Model
{
	/// <summary>
	/// IR interface block that keeps one event output port per learned IR command.
	/// </summary>
	public sealed class GlassTouchInfraredDesignTimeBlock : TargetBasedDesignTimeBlock
	{
		private readonly Dictionary<InfraredCommand, IDesignTimePort>							 commandToPortMap; // Mapping from ir commands to dedicated output descriptor ports
		private readonly ReadOnlyDictionary<InfraredCommand, IDesignTimePort> readOnlyCommandToPortMap; // read only version to hand out

		public GlassTouchInfraredDesignTimeBlock(IDesignTimeWorkflowModel owner, string targetId, string hardwareId, double posX, double posY, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
			: base(owner, GlassTouchInfraredBlock.Type, targetId, hardwareId, posX, posY, tabView, blockId, scheduleMode, scheduleInstance, 80d)
		{
			commandToPortMap = new Dictionary<InfraredCommand, IDesignTimePort>();
			// The read-only wrapper reflects later changes to commandToPortMap.
			readOnlyCommandToPortMap = new ReadOnlyDictionary<InfraredCommand, IDesignTimePort>(commandToPortMap);
		}

		public ReadOnlyDictionary<InfraredCommand, IDesignTimePort> CommandToPortMap { get { return readOnlyCommandToPortMap; } }

		public event EventHandler<InfraredReceivedEventArgs> InfraredCommandReceivedInConfigurationMode;
		/// <summary>
		/// Re-raises a received IR code to listeners, with this block as sender.
		/// </summary>
		public void InfraredCommandReceivedInConfigurationModeHandler(object sender, InfraredReceivedEventArgs e)
		{
			EventHandler<InfraredReceivedEventArgs> handler = this.InfraredCommandReceivedInConfigurationMode;
			if (handler != null) handler(this, e);
		}

		/// <summary>
		///   Creates new and the appropriate output ports that reported the ir commands and removes ports that had been generated
		///   for ir commands a user has pruned from the set of learned commands.
		/// </summary>
		/// <param name="newPortList">
		///   A list of ir commands along with a user provided display name. The infrared commands having been learned by the ir
		///   interface device during the configuration.
		/// </param>
		public void SetNewPortList(IList<Tuple<InfraredCommand, string>> newPortList)
		{
			bool portsAdded = false;
			bool portsRemoved = false;

			for (int listIndex = 0; listIndex < newPortList.Count; listIndex++)
			{
				Tuple<InfraredCommand, string> infraredCodeDescriptionPair = newPortList[listIndex];

				IDesignTimePort port;
				if (commandToPortMap.TryGetValue(infraredCodeDescriptionPair.Item1, out port))
				{
					// There is already a port for this ir command in the map; maybe only the name changed.
					port.DisplayName = infraredCodeDescriptionPair.Item2;
				}
				else
				{
					string portId = GlassTouchInfraredBlock.GetIrCodeReceivedIdentifier(infraredCodeDescriptionPair.Item1.DeviceCode, infraredCodeDescriptionPair.Item1.Command);
					// A port with this identifier can exist without a map entry, in which case it
					// is only renamed.
					port = FindPortByIdentifier(portId);
					if (port != null)
					{
						port.DisplayName = infraredCodeDescriptionPair.Item2;
					}
					else //  Create an IR received port if it does not yet exist.
					{
						// The descriptor gets a trailing underscore and the port is then given the
						// plain name, matching how OnPortsLoaded restores ports.
						IPortDescriptor descriptor = GlassTouchInfraredBlock.GetIrCodeReceivedDescriptor(infraredCodeDescriptionPair.Item1.DeviceCode, infraredCodeDescriptionPair.Item1.Command, infraredCodeDescriptionPair.Item2 + "_"); // Add '_' like originally.

						List<IDesignTimePort> ports = CreateDesignTimePorts(new List<IPortDescriptor>() { descriptor });
						ports[0].DisplayName = infraredCodeDescriptionPair.Item2;
						commandToPortMap.Add(infraredCodeDescriptionPair.Item1, ports[0]);
						AddPorts(ports);
					}
				}
				// This flag is set for every list entry, renames included, so a non-empty list
				// always marks the model dirty.
				portsAdded = true;
			}

			List<InfraredCommand> removedCommands = new List<InfraredCommand>();
			List<IDesignTimePort> commandMapPortsToRemove = new List<IDesignTimePort>();
			// Now remove any IR commands that are present in the map but not included anymore in the new list.
			foreach (InfraredCommand infraredCommand in commandToPortMap.Keys)
			{
				// True here means "not in the new list", so the command is scheduled for removal.
				bool found = true;
				for (int index = 0; index < newPortList.Count; index++)
				{
					if (infraredCommand.CompareTo(newPortList[index].Item1) == 0)
					{
						found = false;
						break;
					}
				}

				if (found)
				{
					removedCommands.Add(infraredCommand);
					portsAdded = true;
				}
			}

			for (int index = 0; index < removedCommands.Count; index++)
			{
				InfraredCommand removedCommand = removedCommands[index];
				// Removal is deferred to this loop because the map cannot be changed while its
				// keys are being enumerated.
				commandToPortMap.Remove(removedCommand);

				IDesignTimePort portToRemove = FindPortByIdentifier(GlassTouchInfraredBlock.GetIrCodeReceivedIdentifier(removedCommand.DeviceCode, removedCommand.Command));
				if (portToRemove != null)
				{
					commandMapPortsToRemove.Add(portToRemove);
				}
			}
			if (commandMapPortsToRemove.Count > 0)
			{
				RemovePorts(commandMapPortsToRemove);
				portsRemoved = true;
			}

			// Changes to the ports are not considered (incremental) changes to the model so we inform the model
			// about this fact manually by setting the 'IsDirty' flag to true.
			if (portsAdded || portsRemoved)
			{
				Owner.IsDirty = true;
			}
		}

		protected override void OnPortsLoaded(IList<IPersistentWorkflowPort> persistentPorts)
		{
			base.OnPortsLoaded(persistentPorts);
			// Generate new EventOut ports based on the persisted ir command event out ports.
			List<IPortDescriptor> portDescriptors = new List<IPortDescriptor>();
			for (int index = 0; index < persistentPorts.Count; index++)
			{
				IPersistentWorkflowPort porst = persistentPorts[index];
				// Every persisted port other than the four fixed ports is treated as an IR command
				// port and restored as an event output.
				if (porst.Identifier != GlassTouchInfraredPortDescriptors.InternalData.Identifier && porst.Identifier != GlassTouchInfraredPortDescriptors.IrConfigData.Identifier &&  porst.Identifier != InfraredBlock.StartLearningProcedure.Identifier && porst.Identifier != InfraredBlock.CommandReceived.Identifier)
				{
					portDescriptors.Add(new EventOutPortDescriptor(porst.Identifier, porst.DisplayName + "_", null));
				}
			}

			List<IDesignTimePort> ports = CreateDesignTimePorts(portDescriptors);
			AddPorts(ports);

			for (int index = 0; index < ports.Count; index++)
			{
				IDesignTimePort port = ports[index];
				// Removes the underscore added when the descriptor was built, along with any
				// underscores ending the saved name.
				port.DisplayName = port.DisplayName.TrimEnd('_');

				byte deviceCode;
				byte command;
				// The identifier must follow the GetIrCodeReceivedIdentifier form, or parsing
				// throws.
				GlassTouchInfraredBlock.GetIrCodeFromIdentifier(port.Identifier, out deviceCode, out command);
				InfraredCommand irCommand = new InfraredCommand(deviceCode, command);
				// A duplicate command in the saved ports makes Add throw.
				commandToPortMap.Add(irCommand, port);
			}
		}
	}
}
