/*
 * This nested design-time block keeps its controller and port dropdowns, and the ports offered by
 * its display value, in step with the system model and the RDM network. All instances share a
 * static set of blocks and a static device dictionary. Only the block that First() returns from
 * that set fills and edits the dictionary, from the system model at construction and later from
 * device events, and then pushes the list to every block's controller dropdown. Changes to the
 * target, controller or port rebuild the property list through GetProperties. RDM inserts and
 * discoveries that match a block's filter refresh its offered ports through the design-time thread
 * target.
 */
using Torverex.Base.Data;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Torverex.Devices.Interfaces.Rdm;
using Torverex.Devices.Rdm.Model;
using Torverex.Devices.Rdm.Model.RunTimeModel;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Contracts.Internal.Threading;
using SympholightCore.Workflow.Blocks.Rdm.Model;
using SympholightCore.Workflow.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using SympholightCore.Resources;
using Torverex.Devices.Rdm.Logic.Args;

namespace SympholightCore.Workflow.Blocks.Rdm
{
	internal sealed partial class RdmSenderBlockFactory
	{
		#region Nested Types

		private sealed class RdmSenderBlock : MasterModelBlock
		{
			#region Fields

			private readonly SympholightRdmManager m_SympholightRdmManager = null;
			private readonly SystemModelResourceManager m_SystemModelResourceManager = null;
			private readonly ISynchronizationTarget m_DesignTimeThreadTarget = null;
			/// <summary>
			/// Snapshot of the block's properties, taken in the constructor before any dropdown is
			/// added. Every list that GetProperties builds starts from it.
			/// </summary>
			private readonly List<IDesignTimeBlockProperty> m_StaticProperties = null;
			private readonly ISystemModel m_SystemModel = null;
			/// <summary>
			/// Set only while GetProperties rebuilds the port dropdown, so that
			/// OnPortDropDownChanged skips its own rebuild during that time.
			/// </summary>
			private bool m_IgnorePropertyChangeEvent = false;

			#endregion

			#region Construction

			public RdmSenderBlock(
				IDesignTimeWorkflowModel workflowModel,
				double x,
				double y,
				Guid uid,
				Guid factoryUid,
				WorkflowScheduleModes mode,
				Guid instanceUid,
				SympholightRdmManager sympholightRdmManager,
				SystemModelResourceManager systemModelResourceManager,
				ISynchronizationTarget designTimeThreadTarget)
				: base(
					workflowModel,
					RdmSenderBlockFactory.m_BlockDescriptor,
					x,
					y,
					uid,
					factoryUid,
					mode,
					instanceUid,
					Strings.GetString("RdmSenderBlockDefaultName"))
			{
				// The block registers before anything else, so when it is the only block, First()
				// below returns it and it loads the device list.
				m_AllRdmControllerSenderBlocks.Add(this);

				m_SympholightRdmManager = sympholightRdmManager;
				m_SystemModelResourceManager = systemModelResourceManager;
				m_DesignTimeThreadTarget = designTimeThreadTarget;

				m_SystemModel = systemModelResourceManager.Model;
				m_StaticProperties = new List<IDesignTimeBlockProperty>(Properties.ToList());

				m_SympholightRdmManager.ModelManager.RunTimeModel.TopologyElementChanged += RdmModelElementChangedHandler;
				m_SympholightRdmManager.RdmDeviceDiscoveryEvent += DiscoveredRdmDevice;
				// OnDestroy undoes each of these subscriptions. Removing a new delegate detaches
				// the original one because delegates compare equal by target and method.
				systemModelResourceManager.DevicesChanged += new EventHandler<ListChangedEventArgs<ISystemDevice>>(this.SystemDevicesChanged);
				systemModelResourceManager.DeviceDetailsChanged += new EventHandler<AssetNameChangedEventArgs>(this.DevicesNameDetailsChanged);
				SetPropertyValue(RdmSenderBlockFactory.m_EnableDatalogging, true);

				//only the 'first' instance of the block will read the system design model and initialize these values
				if (m_AllRdmControllerSenderBlocks.First() == this)
				{
					//add all devices with an RDM enabled DMX master output
					foreach (var device in m_SystemModel.Devices)
					{
						// Entries are keyed by device ID, so a repeated device overwrites its
						// entry instead of adding a second one.
						if (DeviceHasRdmMasterControlEnabled(device))
						{
							m_ReceiverDeviceNames[device.ID] = new GuidDescriptionPair(device.ID, device.Name);
						}
					}

					// This refreshes only this block's display value ports. The controller
					// dropdown reads the dictionary later, in GetProperties.
					UpdateDropDownControlValues();
				}

				//define all properties not 'time-dependant' and set them
				SetProperties(GetProperties());
			}

			#endregion

			#region IDesignTimeBlock Interface

			/// <summary>
			/// Runs after the base handling. The target property is matched by descriptor reference
			/// and the two dropdowns by descriptor identifier; any other property gets only the
			/// base behaviour.
			/// </summary>
			protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
			{
				base.OnPropertyChanged(property);

				//Handle the change of the sender target port type (all controllers, all ports on one, single port on one controller)
				if (property.Descriptor == RdmSenderBlockFactory.m_Target)
				{
					OnBlockTargetChanged(((IDesignTimeBlockProperty<RdmSenderBlockTarget>)property).Value);
				}
				else if (property.Descriptor.Identifier == RdmSenderBlockFactory.m_ControllerDropDown.Identifier)
				{
					OnControllerDropDownChanged((OptionsBlockProperty<GuidDescriptionPair>)property);
				}
				else if (property.Descriptor.Identifier == RdmSenderBlockFactory.m_PortDropDown.Identifier)
				{
					OnPortDropDownChanged((OptionsBlockProperty<IndexDescriptionPair>)property);
				}
			}

			protected override void OnDestroy()
			{
				base.OnDestroy();

				//cleanup events and data
				m_AllRdmControllerSenderBlocks.Remove(this);
				// Clearing after the last block is removed means the next block created becomes
				// First() with an empty dictionary and reloads it from the system model.
				if (m_AllRdmControllerSenderBlocks.Count == 0)
				{
					//cleanup cached data that may be out of sync due to add/removes during the design session
					m_ReceiverDeviceNames.Clear();
				}

				m_SympholightRdmManager.ModelManager.RunTimeModel.TopologyElementChanged -= RdmModelElementChangedHandler;
				m_SympholightRdmManager.RdmDeviceDiscoveryEvent -= DiscoveredRdmDevice;
				m_SystemModelResourceManager.DevicesChanged -= new EventHandler<ListChangedEventArgs<ISystemDevice>>(this.SystemDevicesChanged);
				m_SystemModelResourceManager.DeviceDetailsChanged -= new EventHandler<AssetNameChangedEventArgs>(this.DevicesNameDetailsChanged);
			}

			#endregion

			#region Event Handlers

			//Target type was changed - update the properties that depend on it
			private void OnBlockTargetChanged(RdmSenderBlockTarget target)
			{
				// These are the properties that are time-independant (doesn't need to refresh during design/runtime interrogation)
				SetProperties(GetProperties());
			}

			//Controller dropdown was changed - update the dependant properties
			private void OnControllerDropDownChanged(OptionsBlockProperty<GuidDescriptionPair> property)
			{
				// A null selection is replaced by the first offered entry instead of triggering a
				// rebuild. When SetDropDownAttributes filled the list, that entry is the
				// none-available one at index 0.
				if (property.Value == null)
				{
					property.Value = property.AvailableValues.First();
				}
				else
				{
					// These are the properties that are time-independant (doesn't need to refresh during design/runtime interrogation)
					SetProperties(GetProperties());
				}
			}

			//Port dropdown was changed - update the dependant properties
			private void OnPortDropDownChanged(OptionsBlockProperty<IndexDescriptionPair> property)
			{
				// A null selection is replaced by the first offered port. A non-null change
				// rebuilds the properties unless GetProperties is already rebuilding them.
				if (property.Value == null)
				{
					property.Value = property.AvailableValues.First();
				}
				else
				{
					//m_IgnorePropertyChangeEvent is set while the port dropdown is being rebuilt, which would otherwise re-enter here.
					if (!m_IgnorePropertyChangeEvent)
					{
						SetProperties(GetProperties());
					}
				}
			}

			//Handle a change in the Rdm network - refresh the offered ports when an element matching this block's filter was inserted
			private void RdmModelElementChangedHandler(object sender, RdmModelTopologyElementChangedEventArgs e)
			{
				// Only insertions are acted on, and the refresh runs through the design-time
				// thread target.
				if ((e.EventType == RdmModelEventType.Inserted) && IsRdmControllerInList(e.ModelElementId))
				{
					m_DesignTimeThreadTarget.ExecuteSynchronized(UpdateDropDownControlValues);
				}
			}

			/// <summary>
			/// Decides whether an RDM element falls within this block's target scope. Example: with
			/// ControllerPorts and controller A selected, an element on controller A port 3 matches
			/// and one on controller B does not. SinglePort also requires the port index to equal
			/// the selected port's Index, so a SinglePort block with no port selected matches
			/// nothing.
			/// </summary>
			private bool IsRdmControllerInList(RdmModelElementId newElementId)
			{
				var ret = false;
				var target = GetProperty(RdmSenderBlockFactory.m_Target).Value;
				switch (target)
				{
					case RdmSenderBlockTarget.SinglePort:
						var indexProp = GetProperty(RdmSenderBlockFactory.m_PortDropDown);
						var controllerProp = GetProperty(RdmSenderBlockFactory.m_ControllerDropDown);
						if (indexProp != null && controllerProp != null && indexProp.Value != null)
						{
							//check whether the element is in the filter defined by this block's dropdowns
							ret = (newElementId.ControllerGuid == controllerProp.Value.Id &&
							newElementId.PortId == indexProp.Value.Index);
						}
						break;

					case RdmSenderBlockTarget.AllControllers:
						ret = true;
						break;

					case RdmSenderBlockTarget.ControllerPorts:
						var ctrlsProp = GetProperty(RdmSenderBlockFactory.m_ControllerDropDown);
						if (ctrlsProp != null)
						{
							ret = (newElementId.ControllerGuid == ctrlsProp.Value.Id);
						}
						break;

					default:
						break;
				}
				return ret;
			}

			private void DevicesNameDetailsChanged(object sender, AssetNameChangedEventArgs e)
			{
				GuidDescriptionPair deviceName;
				// Only the block that First() returns changes the shared pair, so a rename is
				// applied once. The pair's Name is edited in place, and then every block's
				// controller dropdown is refilled.
				if (m_AllRdmControllerSenderBlocks.First() == this && m_ReceiverDeviceNames.TryGetValue(e.Id, out deviceName))
				{
					deviceName.Name = e.Name;
					NotifyAllRdmSenderBlocks();
				}
			}

			// Fires when a discover response from an RDM device was received.
			private void DiscoveredRdmDevice(object sender, RdmDeviceDiscoveryEventArgs e)
			{
				// Uses the same scope test as topology inserts; only Discovered events cause a
				// refresh.
				if (e.EventType == RdmDeviceDiscoveryEventType.Discovered && (IsRdmControllerInList(e.Element.Id)))
				{
					m_DesignTimeThreadTarget.ExecuteSynchronized(UpdateDropDownControlValues);
				}
			}

			//Handle changes to the system model's list of devices
			private void SystemDevicesChanged(object sender, ListChangedEventArgs<ISystemDevice> devices)
			{
				// Every block receives this event, but only the block that First() returns updates
				// the shared dictionary, so each change is applied once.
				var enableThisInstance = RdmSenderBlockFactory.m_AllRdmControllerSenderBlocks.First() == this;
				var rdmDeviceChanged = false;


				if (enableThisInstance)
				{
					switch (devices.Action)
					{
						case ListAction.Add:
							// The lambdas capture rdmDeviceChanged and OR it with each helper's
							// result; the flag is read after the ExecuteSynchronized calls return.
							m_DesignTimeThreadTarget.ExecuteSynchronized(() => rdmDeviceChanged |= AddNewReceiverDeviceDescriptior(devices.NewItems));
							break;
						// A Set only removes the replaced devices; the devices that replace them
						// are not added here.
						case ListAction.Set:
							m_DesignTimeThreadTarget.ExecuteSynchronized(() =>
							{
								if (devices.OldItems != null)
								{
									rdmDeviceChanged |= RemoveReceiverDeviceDescriptior(devices.OldItems);
								}
							});
							break;
						case ListAction.Remove:
							m_DesignTimeThreadTarget.ExecuteSynchronized(() => rdmDeviceChanged |= RemoveReceiverDeviceDescriptior(devices.OldItems));
							break;
						// Example: known IDs {A, B, C} and NewItems {B} leave removedIds {A, C},
						// which are removed, while B keeps its existing entry. If NewItems is
						// null, nothing is removed.
						case ListAction.Clear:
							if (devices.NewItems != null)
							{
								//remove every known device that is not part of the new list
								var removedIds = new HashSet<Guid>(m_ReceiverDeviceNames.Keys);
								removedIds.ExceptWith(devices.NewItems.Select(device => device.ID));
								m_DesignTimeThreadTarget.ExecuteSynchronized(() => rdmDeviceChanged |= RemoveReceiverDeviceDescriptior(removedIds));
							}
							break;
					}

					if (rdmDeviceChanged)
					{
						//push add/update/delete/clear out to all blocks.
						NotifyAllRdmSenderBlocks();
					}
				}
			}

			/// <summary>
			/// Refills the controller dropdown of every live block from the shared dictionary, each
			/// through the design-time thread target. A block with no controller dropdown yields
			/// null from the as cast, and SetDropDownAttributes ignores null.
			/// </summary>
			private void NotifyAllRdmSenderBlocks()
			{
				foreach (var block in m_AllRdmControllerSenderBlocks)
				{
					m_DesignTimeThreadTarget.ExecuteSynchronized(() =>
						SetDropDownAttributes(block.GetProperty(RdmSenderBlockFactory.m_ControllerDropDown) as OptionsBlockProperty<GuidDescriptionPair>));
				}
			}

			//Fills the controller dropdown with the known receiver devices
			private static void SetDropDownAttributes(OptionsBlockProperty<GuidDescriptionPair> prop)
			{
				if (prop != null)
				{
					var connectedDMXControllers = m_ReceiverDeviceNames.Values.ToList();
					connectedDMXControllers.Insert(0, RdmSenderBlockFactory.m_NoneAvailable); //add 'no device choice'
					prop.SetAvailableValues(connectedDMXControllers);

					// Example: the dictionary {A, B} gives the list [none, A, B]. A missing
					// selection, or a selection of a removed device C, falls back to the none
					// entry at index 0.
					if (prop.Value == null || !m_ReceiverDeviceNames.ContainsKey(prop.Value.Id))
					{
						prop.Value = connectedDMXControllers.First();
					}
				}
			}

			//Fills the port dropdown with the DMX outputs of the selected controller
			private void SetPortDropDownAttributes(OptionsBlockProperty<IndexDescriptionPair> prop)
			{
				// Ports come from the device whose ID is selected in the controller dropdown; if
				// no device is found for it, the list stays empty.
				var controllerProp = GetProperty(RdmSenderBlockFactory.m_ControllerDropDown) as OptionsBlockProperty<GuidDescriptionPair>;
				if (prop != null && controllerProp != null)
				{
					var availablePorts = new List<IndexDescriptionPair>();
					var device = m_SystemModel.GetDevice(controllerProp.Value.Id);
					if (device != null)
					{
						foreach (var output in device.FindDmxOutputs())
						{
							var outputIndex = output.GetDmxOutputIndex();
							// Indexes of -1 and indexes above 255 are skipped. The label shows the
							// index plus one, so output index 0 is listed as port 1.
							if (outputIndex != -1 && outputIndex <= 255)
							{
								availablePorts.Add(new IndexDescriptionPair(outputIndex, string.Format(Strings.GetString("RdmSenderBlockPortName"), outputIndex + 1)));
							}
						}
					}

					// An existing selection is kept even when the new list no longer contains it;
					// only a null selection is assigned.
					prop.SetAvailableValues(availablePorts);
					if (prop.Value == null && availablePorts.Count > 0)
					{
						// With no DMX outputs the list is empty and no port is selected.
						prop.Value = availablePorts.First();
					}
				}
			}

			//Collects the static properties and the dropdowns that the current target type needs
			private List<IDesignTimeBlockProperty> GetProperties()
			{
				var properties = new List<IDesignTimeBlockProperty>();
				properties.AddRange(m_StaticProperties);

				// On every rebuild the display value property is made impossible to unset and its
				// text is made editable.
				var displayValueProp = GetProperty(RdmSenderBlockFactory.m_DisplayValue);
				displayValueProp.CanUnsetValue = false;
				displayValueProp.CanEditText = true;

				var targetProp = GetProperty(RdmSenderBlockFactory.m_Target);
				if (targetProp != null)
				{
					IDesignTimeBlockProperty existingProp;
					switch (targetProp.Value)
					{
						case RdmSenderBlockTarget.SinglePort:
							existingProp = GetProperty(RdmSenderBlockFactory.m_ControllerDropDown);
							// An existing dropdown is reused, so its current selection survives
							// the rebuild; a new one is created from the descriptor only when none
							// exists.
							var controllerProp = (existingProp ?? RdmSenderBlockFactory.m_ControllerDropDown.CreateDesignTimeInstance(this)) as OptionsBlockProperty<GuidDescriptionPair>;
							if (controllerProp != null)
							{
								controllerProp.CanUnsetValue = false;
								SetDropDownAttributes(controllerProp);
								properties.Add(controllerProp);

								// The port dropdown is built and added only when a real controller
								// is selected; with the none entry, the returned list omits it.
								if (controllerProp.Value != RdmSenderBlockFactory.m_NoneAvailable)
								{
									// The flag stops OnPortDropDownChanged from starting another
									// GetProperties while the port list is replaced, and finally
									// resets it even if building throws.
									try
									{
										m_IgnorePropertyChangeEvent = true;
										existingProp = GetProperty(RdmSenderBlockFactory.m_PortDropDown);
										var portProp = (existingProp ?? RdmSenderBlockFactory.m_PortDropDown.CreateDesignTimeInstance(this)) as OptionsBlockProperty<IndexDescriptionPair>;
										if (portProp != null)
										{
											portProp.CanUnsetValue = false;
											SetPortDropDownAttributes(portProp);
											properties.Add(portProp);
										}
									}
									finally
									{
										m_IgnorePropertyChangeEvent = false;
									}
								}

								// Refreshes the display value's offered ports on each SinglePort
								// rebuild.
								UpdateDropDownControlValues();
							}
							break;

						case RdmSenderBlockTarget.ControllerPorts:
							existingProp = GetProperty(RdmSenderBlockFactory.m_ControllerDropDown);
							var controllersProp = (existingProp ?? RdmSenderBlockFactory.m_ControllerDropDown.CreateDesignTimeInstance(this)) as OptionsBlockProperty<GuidDescriptionPair>;
							if (controllersProp != null)
							{
								controllersProp.CanUnsetValue = false;
								SetDropDownAttributes(controllersProp);
								properties.Add(controllersProp);
							}
							break;

						// AllControllers and any other target return only the static properties,
						// so the list holds no dropdown.
						default:
							break;
					}
				}

				return properties;
			}

			//Refreshes the port values offered by the display value property for the current target
			private void UpdateDropDownControlValues()
			{
				var targetType = GetProperty(RdmSenderBlockFactory.m_Target);
				var baseUrlProp = GetProperty(RdmSenderBlockFactory.m_DisplayValue) as StringOptionsBlockProperty;
				if (baseUrlProp != null && targetType != null)
				{
					// The offered list always starts with the all-ports entry and then adds the
					// ports RdmSenderPortHelper reports for the target's scope; AllControllers
					// passes null instead of a controller ID.
					var availablePorts = new List<string>() { RdmSenderBlockFactory.m_AllPortsParameter.ToString() };
					var target = targetType.Value;
					switch (target)
					{
						case RdmSenderBlockTarget.SinglePort:
							var indexProp = GetProperty(RdmSenderBlockFactory.m_PortDropDown);
							var controllerProp = GetProperty(RdmSenderBlockFactory.m_ControllerDropDown);
							if (indexProp != null && controllerProp != null && indexProp.Value != null)
							{
								availablePorts.AddRange(RdmSenderPortHelper.GetPortsAvailableOnController(
									m_SympholightRdmManager.ModelManager,
									controllerProp.Value.Id,
									indexProp.Value.Index));
							}
							break;

						case RdmSenderBlockTarget.AllControllers:
							availablePorts.AddRange(RdmSenderPortHelper.GetPortsAvailableOnController(
								m_SympholightRdmManager.ModelManager, null));
							break;

						case RdmSenderBlockTarget.ControllerPorts:
							var controllersProp = GetProperty(RdmSenderBlockFactory.m_ControllerDropDown);
							if (controllersProp != null)
							{
								availablePorts.AddRange(RdmSenderPortHelper.GetPortsAvailableOnController(
									m_SympholightRdmManager.ModelManager, controllersProp.Value.Id));
							}
							break;

						default:
							break;
					}

					// The new list replaces the display value's offered values. For SinglePort
					// with no port selected, it holds only the all-ports entry.
					baseUrlProp.SetAvailableValues(availablePorts);
				}
			}
			#endregion

			#region processing/events for dropdown selection of available controllers/ports

			/// <summary>
			/// Adds every RDM-enabled device, overwriting any entry with the same ID, and returns
			/// true if at least one was added; devices without an RDM master output therefore cause
			/// no refresh.
			/// </summary>
			private static bool AddNewReceiverDeviceDescriptior(IList<ISystemDevice> newDevices)
			{
				bool ret = false;
				foreach (var newDevice in newDevices)
				{
					if (DeviceHasRdmMasterControlEnabled(newDevice))
					{
						m_ReceiverDeviceNames[newDevice.ID] = new GuidDescriptionPair(newDevice.ID, newDevice.Name);
						ret = true;
					}
				}

				return ret;
			}

			private static void ClearAllReceiverDeviceDescriptior()
			{
				m_ReceiverDeviceNames.Clear();
			}

			/// <summary>
			/// Both overloads return true if any given ID was in the dictionary and ignore IDs it
			/// does not hold.
			/// </summary>
			private static bool RemoveReceiverDeviceDescriptior(IList<ISystemDevice> oldDevices)
			{
				bool ret = false;
				foreach (var idToRemove in oldDevices)
				{
					ret |= m_ReceiverDeviceNames.Remove(idToRemove.ID);
				}

				return ret;
			}
			
			private static bool RemoveReceiverDeviceDescriptior(IEnumerable<Guid> oldDevicesId)
			{
				bool ret = false;
				foreach (var idToRemove in oldDevicesId)
				{
					ret |= m_ReceiverDeviceNames.Remove(idToRemove);
				}

				return ret;
			}

			/// <summary>
			/// Returns true at the first DMX master bus interface that carries the RDM-enabled
			/// attribute. Only the attribute's presence is tested, not its value, and a device with
			/// no such interface gives false.
			/// </summary>
			private static bool DeviceHasRdmMasterControlEnabled(ISystemDevice device)
			{

				foreach (var busInterface in device.BusInterfaces)
				{
					if (busInterface.Descriptor.Type == Torverex.Devices.Interfaces.Dmx.Topology.DmxMasterBusInterface.Type)
					{
						var attributeExists = busInterface.GetAttribute(DmxMasterBusInterface.AttributeIsRdmEnabled);
						if (attributeExists != null)
						{
							return true;
						}
					}
				}

				return false;
			}

			#endregion
		}
		#endregion
	}
}
