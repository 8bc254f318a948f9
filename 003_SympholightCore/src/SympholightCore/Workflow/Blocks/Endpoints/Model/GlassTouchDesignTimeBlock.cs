using System;
using System.Collections.Generic;

using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Blocks.Endpoints.Model
{
	/// <summary>
	/// Base for wall touch-panel blocks whose button ports are swapped between push and toggle sets
	/// when LED settings change.
	/// </summary>
	public abstract class GlassTouchDesignTimeBlock : TargetBasedDesignTimeBlock
	{
		/// <summary>
		/// Maps a port identifier to its display rank; newly created ports are inserted before the
		/// first existing port with a higher rank.
		/// </summary>
		protected readonly Dictionary<string, int> _portSortOrder;

		protected GlassTouchDesignTimeBlock(IDesignTimeWorkflowModel owner, IBlockType type, string targetId, string hardwareId,
																double posX, double posY,
																Guid tabView, Guid blockId,
																WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
			: base(owner, type, targetId, hardwareId, posX, posY, tabView, blockId, scheduleMode, scheduleInstance, 80d)
		{
			_portSortOrder = new Dictionary<string, int>();
		}

		/// <summary>
		/// Gets the Button's Name
		/// </summary>
		/// <param name="index">Index of the button.</param>
		/// <returns></returns>
		public string GetButtonName(int index)
		{
			// Stays empty when the button has no "is pressed" port.
			string buttonName = string.Empty;

			IDesignTimePort port = GetPort(GlassTouchBlock.GetButtonIsPressedIdentifier(index.ToString()));
			if (port != null)
			{
				// Strips the fixed 11-character suffix from the "is pressed" port's name, so a
				// name like "Light" plus an 11-character suffix gives back "Light". Names shorter
				// than 11 characters would throw.
				buttonName = port.DisplayName.Substring(0, port.DisplayName.Length - 11);
			}
			return buttonName;
		}

		/// <summary>
		/// Sets the Button's name
		/// </summary>
		/// <param name="index">Index of the button</param>
		/// <param name="name">Name of the button to set.</param>
		public void SetButtonName(int index, string name)
		{
			string indexString = index.ToString();

			IDesignTimePort port = GetPort(GlassTouchBlock.GetButtonShortPushIdentifier(indexString));
			if (port != null) // Button is a "Push button"
			{
				// Each port kind keeps its own fixed-length suffix (11, 16, 15, 13, 10 characters)
				// and only the leading button name is replaced; the lengths must match the
				// suffixes used when the ports were named.
				port.DisplayName = name + port.DisplayName.Substring(port.DisplayName.Length - 11);
			}
			port = GetPort(GlassTouchBlock.GetButtonLongPushStartIdentifier(indexString));
			if (port != null) // Button is a "Push button" with Long Push events
			{
				port.DisplayName = name + port.DisplayName.Substring(port.DisplayName.Length - 16);
			}
			port = GetPort(GlassTouchBlock.GetButtonLongPushStopIdentifier(indexString));
			if (port != null) // Button is a "Push button" with Long Push events
			{
				port.DisplayName = name + port.DisplayName.Substring(port.DisplayName.Length - 15);
			}
			port = GetPort(GlassTouchBlock.GetButtonDoublePressIdentifier(indexString));
			if (port != null) // Button is a "Push button" with Double Press events
			{
				port.DisplayName = name + port.DisplayName.Substring(port.DisplayName.Length - 13);
			}
			port = GetPort(GlassTouchBlock.GetButtonToggleOnIdentifier(indexString));
			if (port != null) // Button is a "Toggle button"
			{
				port.DisplayName = name + port.DisplayName.Substring(port.DisplayName.Length - 10);
			}
			port = GetPort(GlassTouchBlock.GetButtonToggleOffIdentifier(indexString));
			if (port != null) // Button is a "Toggle button"
			{
				port.DisplayName = name + port.DisplayName.Substring(port.DisplayName.Length - 11);
			}
			port = GetPort(GlassTouchBlock.GetButtonIsPressedIdentifier(indexString));
			if (port != null) // Button is a "Is Pressed button"
			{
				port.DisplayName = name + port.DisplayName.Substring(port.DisplayName.Length - 11);
			}
			port = GetPort(GlassTouchBlock.GetIsToggleButtonIdentifier(indexString));
			if (port != null) // Button has toggle-on/off led settings
			{
				port.DisplayName = name + port.DisplayName.Substring(port.DisplayName.Length - 16);
			}
			port = GetPort(GlassTouchBlock.GetLedStateIdentifier(indexString));
			if (port != null) // Button has custom led settings
			{
				// The LED state port carries a 4-character prefix instead of a suffix, so the name
				// is appended after it.
				port.DisplayName = port.DisplayName.Substring(0, 4) + name;
			}

		}

		#region Overrides

		/// <summary>
		/// Called when a property has changed value.
		/// On this case we need to check every LED enable change to create the corresponding port. If the Led is set to on we need to remove the port.
		/// </summary>
		/// <param name="property">The property whose value changed.</param>
		/// <exception cref="ArgumentNullException"><paramref name="property" /> is null.</exception>
		protected override void OnPropertyChanged(IDesignTimeBlockProperty property) // check led enabled changing to remove/add the port. 
		{
			base.OnPropertyChanged(property);
			// Passing an empty index yields just the identifier suffix, so this matches the LED-on
			// property of any button.
			if (property.Descriptor.Identifier.EndsWith(GlassTouchBlock.GetIsLedOnIdentifier(""), StringComparison.Ordinal))
			{
				string identifier = GlassTouchBlock.GetIndexFromIsLedOnIdentifier(property.Descriptor.Identifier);
				// LED on swaps the button to toggle-on/off ports; LED off swaps it back to push
				// ports.
				if ((bool)property.Value)
					ensureOnPortPresent(identifier);
				else
					ensureOnPortNotPresent(identifier);
			}
			else if (property.Descriptor.Identifier.EndsWith(GlassTouchBlock.GetIsLedRepresentingInternalButtonStateIdentifier(""), StringComparison.Ordinal))
			{
				string index = GlassTouchBlock.GetIndexFromLedOnOffPortIdentifier(property.Descriptor.Identifier);
				// When the LED shows the button's own state, its separate on/off state port is
				// removed.
				if ((bool)property.Value) // representing button state => LED OnOffState not needed.
				{
					IDesignTimePort portToRemove = FindPortByIdentifier(GlassTouchBlock.GetLedStateIdentifier(index));
					RemovePorts(new List<IDesignTimePort> { portToRemove });
				}
				else
				{
					string ledOnOffIdentifier = GlassTouchBlock.GetLedOnOffPortIdentifier(index, property.Descriptor);
					// A block placed new has its LED state inputs already; like the button ports, only a missing one is created.
					if (FindPortByIdentifier(ledOnOffIdentifier) != null)
						return;


					// The shared static descriptor is reused for the block-wide property;
					// per-button properties get a generated descriptor.
					IPortDescriptor ledOnOffDescriptor = ReferenceEquals(property.Descriptor, GlassTouchBlock.LedOnOffRepresentsInternalButtonState)
																							 ? GlassTouchBlock.LedOnOffState
																							 : GlassTouchBlock.GenerateLedOnOffDescriptor(index, ledOnOffIdentifier);

					List<IDesignTimePort> addedPorts = CreateDesignTimePorts(new List<IPortDescriptor>() { ledOnOffDescriptor });

					IDesignTimePort addPort = addedPorts[0];

					// Throws if the new port's identifier has no rank in _portSortOrder.
					int portSortOrder = _portSortOrder[addPort.Identifier];

					for (int i = 0; i < Ports.Count; i++)
					{
						IDesignTimePort port = Ports[i];
						int sortOrder;
						if (_portSortOrder.TryGetValue(port.Identifier, out sortOrder))
						{
							if (sortOrder > portSortOrder)
							{
								// Inserts before the first ranked port that sorts later; if none
								// does, the port is appended at the end.
								InsertPort(i, addPort);
								return;
							}
						}
					}
					AddPorts(new List<IDesignTimePort>() { addPort });
				}
			}
		}

		/// <summary>
		/// Switches a button to push mode: toggle ports are removed first, then any missing short,
		/// long-start, long-stop and double-press ports are created.
		/// </summary>
		void ensureOnPortNotPresent(string index)
		{
			List<IDesignTimePort> portsToDelete = new List<IDesignTimePort>(); ;

			IDesignTimePort portToDelete = FindPortByIdentifier(GlassTouchBlock.GetButtonToggleOnIdentifier(index));
			if (portToDelete != null)
				portsToDelete.Add(portToDelete);
			portToDelete = FindPortByIdentifier(GlassTouchBlock.GetButtonToggleOffIdentifier(index));
			if (portToDelete != null)
				portsToDelete.Add(portToDelete);
			RemovePorts(portsToDelete);

			List<IPortDescriptor> portsToAdd = new List<IPortDescriptor>();
			portToDelete = FindPortByIdentifier(GlassTouchBlock.GetButtonShortPushIdentifier(index));
			// Only ports not already present are created, so repeated calls add no duplicates.
			if (portToDelete == null)
				portsToAdd.Add(GlassTouchBlock.GenerateButtonShortPushDescriptor(index, null));
			portToDelete = FindPortByIdentifier(GlassTouchBlock.GetButtonLongPushStartIdentifier(index));
			if (portToDelete == null)
				portsToAdd.Add(GlassTouchBlock.GenerateButtonLongPushStartDescriptor(index, null));
			portToDelete = FindPortByIdentifier(GlassTouchBlock.GetButtonLongPushStopIdentifier(index));
			if (portToDelete == null)
				portsToAdd.Add(GlassTouchBlock.GenerateButtonLongPushStopDescriptor(index, null));
			portToDelete = FindPortByIdentifier(GlassTouchBlock.GetButtonDoublePressIdentifier(index));
			if (portToDelete == null)
				portsToAdd.Add(GlassTouchBlock.GenerateButtonDoublePressDescriptor(index, null));

			if (portsToAdd.Count > 0)
			{
				List<IDesignTimePort> addedPorts = CreateDesignTimePorts(portsToAdd);
				// Each added port is placed independently; ports already inserted in this loop
				// take part in the ordering of later ones.
				for (int i = 0; i < addedPorts.Count; i++)
				{
					bool portAdded = false;
					portToDelete = addedPorts[i];

					int portSortOrder = _portSortOrder[portToDelete.Identifier];

					for (int j = 0; j < Ports.Count; j++)
					{
						IDesignTimePort port = Ports[j];
						int sortOrder;
						if (_portSortOrder.TryGetValue(port.Identifier, out sortOrder))
						{
							if (sortOrder > portSortOrder)
							{
								InsertPort(j, portToDelete);
								portAdded = true;
								break;
							}
						}
					}
					if (!portAdded)
					{
						AddPorts(new List<IDesignTimePort>() { portToDelete });
					}
				}
			}
		}

		/// <summary>
		/// Switches a button to toggle mode: push-mode ports are removed, then toggle-on and
		/// toggle-off ports are added if absent.
		/// </summary>
		void ensureOnPortPresent(string index)
		{
			List<IDesignTimePort> portsToDelete = new List<IDesignTimePort>();

			IDesignTimePort portToDelete = FindPortByIdentifier(GlassTouchBlock.GetButtonShortPushIdentifier(index));
			if (portToDelete != null)
				portsToDelete.Add(portToDelete);
			portToDelete = FindPortByIdentifier(GlassTouchBlock.GetButtonLongPushStartIdentifier(index));
			if (portToDelete != null)
				portsToDelete.Add(portToDelete);
			portToDelete = FindPortByIdentifier(GlassTouchBlock.GetButtonLongPushStopIdentifier(index));
			if (portToDelete != null)
				portsToDelete.Add(portToDelete);
			portToDelete = FindPortByIdentifier(GlassTouchBlock.GetButtonDoublePressIdentifier(index));
			if (portToDelete != null)
				portsToDelete.Add(portToDelete);
			RemovePorts(portsToDelete);


			List<IPortDescriptor> portsToAdd = new List<IPortDescriptor>();
			portToDelete = FindPortByIdentifier(GlassTouchBlock.GetButtonToggleOnIdentifier(index));
			if (portToDelete == null)
				portsToAdd.Add(GlassTouchBlock.GenerateButtonToggleOnDescriptor(index, null));
			portToDelete = FindPortByIdentifier(GlassTouchBlock.GetButtonToggleOffIdentifier(index));
			if (portToDelete == null)
				portsToAdd.Add(GlassTouchBlock.GenerateButtonToggleOffDescriptor(index, null));

			if (portsToAdd.Count > 0)
			{
				List<IDesignTimePort> addedPorts = CreateDesignTimePorts(portsToAdd);
				for (int i = 0; i < addedPorts.Count; i++)
				{
					bool portAdded = false;
					portToDelete = addedPorts[i];

					int portSortOrder = _portSortOrder[portToDelete.Identifier];

					for (int j = 0; j < Ports.Count; j++)
					{
						IDesignTimePort port = Ports[j];
						int sortOrder;
						if (_portSortOrder.TryGetValue(port.Identifier, out sortOrder))
						{
							if (sortOrder > portSortOrder)
							{
								InsertPort(j, portToDelete);
								portAdded = true;
								break;
							}
						}
					}
					// A port ranked after every existing port is appended at the end.
					if (!portAdded) // if port wasn't added at the middle, add to the end
					{
						AddPorts(new List<IDesignTimePort>() { portToDelete });
					}
				}
			}
		}

		#endregion Overrides
	}
}
