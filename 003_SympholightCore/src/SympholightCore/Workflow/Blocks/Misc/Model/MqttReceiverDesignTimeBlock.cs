/*
 * Keeps the output ports of an MQTT receiver block in the workflow designer in step with the
 * receive items stored in the MqttValuesSetup property. The constructor loads or seeds that list,
 * builds the ports once and then sets _initialized, so later OnPropertyChanged calls react to
 * edits of the list. Each rebuild in UpdatePorts first drops ports whose data type no longer fits
 * their item. It then diffs the item identifiers against those seen on the previous rebuild
 * (_outputPortsIds), removes stale ports, adds new ones and sorts the result. The target display
 * name follows the dongle level through an event subscribed in the constructor and released in
 * OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sympholight.Workflow.ViewModel;
using SympholightCore.Workflow.Blocks.Modbus.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;


namespace SympholightCore.Workflow.Blocks.Misc.Model
{
	public class MqttReceiverDesignTimeBlock : DesignTimeBlock
	{
		#region Private
		/// <summary>
		/// Stays false while the constructor runs, so OnPropertyChanged ignores property changes
		/// made during setup. Being readonly still allows both assignments because both happen in
		/// the constructor.
		/// </summary>
		private readonly bool _initialized;
		private MqttReceiveBlockItemListModel _receiveListOfValues;
		/// <summary>
		/// Identifiers that had an item on the previous UpdatePorts call. ComputeAdditions diffs
		/// the new list against this set, and the set is then replaced by the new one.
		/// </summary>
		private HashSet<string> _outputPortsIds = new HashSet<string>();
		/// <summary>
		/// Resolved from the IoC container when the field initializer runs, before the constructor
		/// body subscribes to DongleLevelChanged.
		/// </summary>
		private readonly Torverex.Base.IDongleService _dongle = Torverex.Base.IoC.Get<Torverex.Base.IDongleService>();
		#endregion


		#region c`tor/d`tor
		public MqttReceiverDesignTimeBlock(IDesignTimeWorkflowModel owner, double posX, double posY, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
			: base(owner, MqttReceiverBlock.Type, posX, posY, tabView, blockId, scheduleMode, scheduleInstance,80)
		{
			_initialized = false;

			// When the flag is already true, the stored list is reused. Otherwise the list is
			// seeded with the shared Empty instance and written back.
			var hasDefinedPorts = this.GetPropertyValue<bool, bool>(MqttReceiverBlock.HasDefinedPorts);
			if (hasDefinedPorts)
			{
				_receiveListOfValues = this.GetPropertyValue<MqttReceiveBlockItemListModel, MqttReceiveBlockItemListModel>(MqttReceiverBlock.MqttValuesSetup);
			}
			else
			{
				_receiveListOfValues = MqttReceiveBlockItemListModel.Empty;
				this.SetPropertyValue<MqttReceiveBlockItemListModel, MqttReceiveBlockItemListModel>(MqttReceiverBlock.MqttValuesSetup, _receiveListOfValues);
			}

			// Set after either branch, so a later construction from these property values takes
			// the branch that reads the stored list.
			SetPropertyValue<bool, bool>(MqttReceiverBlock.HasDefinedPorts, true);

			// Ports are built by a direct call here, because OnPropertyChanged does nothing until
			// _initialized is set below.
			UpdatePorts();
			UpdateTargetDisplayName();
			_dongle.DongleLevelChanged += Dongle_DongleLevelChanged;
			_initialized = true;
		}
		#endregion

		protected override void OnDestroy()
		{
			// Pairs with the subscription in the constructor. Without it the service keeps a
			// reference to this block and keeps calling UpdateTargetDisplayName.
			_dongle.DongleLevelChanged -= Dongle_DongleLevelChanged;
			base.OnDestroy();
		}

		private void Dongle_DongleLevelChanged(object sender, Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<Torverex.Base.Protection.SympholightDongleFeatures> e)
		{
			UpdateTargetDisplayName();
		}

		private void UpdateTargetDisplayName()
		{
			// Empty when the dongle level includes the PanelX flag, otherwise the localized legacy
			// edition text.
			TargetDisplayName = _dongle.DongleLevel.HasFlag(Torverex.Base.Protection.SympholightDongleFeatures.PanelX) ? string.Empty : Loc.Explorer.module_DongleM.explorer_moduleView_legacyEdition;
		}

		protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
		{
			base.OnPropertyChanged(property);

			if (!_initialized)
				return;

			// Only edits of the receive list rebuild ports; other properties are left to the base
			// class.
			if (property.Descriptor == MqttReceiverBlock.MqttValuesSetup)
			{
				_receiveListOfValues = this.GetPropertyValue<MqttReceiveBlockItemListModel, MqttReceiveBlockItemListModel>(MqttReceiverBlock.MqttValuesSetup);
				UpdatePorts();
			}
		}
		private void UpdatePorts()
		{


			//remove the TYPE changed ports
			HashSet<string> currentIds = new HashSet<string>();
			IList<IDesignTimePort> portsToDel = new List<IDesignTimePort>();
			// Pass 1 handles items with a non-empty identifier that already have a port. It
			// refreshes the display name and, when the port's type no longer fits the item, queues
			// the port for removal and records the id so it is recreated below.
			foreach (var it in _receiveListOfValues)
			{
				var id = it.Identifier;

				if (!string.IsNullOrEmpty(id))
				{
					// A port id is the output prefix plus the item identifier. The cast passes
					// null through when no such port exists.
					var port = (DesignTimeDataPort)GetPort(MqttReceiverBlock.OutputPortIdentifierPrefix + id);
					if (port != null)
					{
						port.DisplayName = it.Identifier;
						var type = port.CurrentDataType.DesignTimeValueType;
						if (!IsValueType(it.ValueType, type))
						{
							//delete
							portsToDel.Add(port);
							currentIds.Add(it.Identifier);
						}
					}
				}
			}


			RemovePorts(portsToDel);


			// Both sets start with the retyped ids. In newIds they are re-added even though
			// _outputPortsIds still holds them. In unusedIds they match nothing, since their ports
			// are already gone.
			var newIds = new HashSet<string>(currentIds);
			var unusedIds = new HashSet<string>(currentIds);

			var newIdsInNew = MatchIdsToPorts(_receiveListOfValues);
			// Example: previous ids {a, b} and new list {b, c}, with b's type changed. Then
			// currentIds={b}, newIds={b, c} and unusedIds={b, a}. As a result a's port is removed,
			// b is recreated with its new type and c is added.
			ComputeAdditions(newIdsInNew, _outputPortsIds, newIds, unusedIds);
			// The new identifier set becomes the baseline for the next rebuild.
			_outputPortsIds = newIdsInNew;



			HandlePortsToDelete(unusedIds, newIds);
			SortPortsByIdentifier();
		}

		/// <summary>
		/// Compares a port's design-time value type with the CLR type expected for an MQTT value
		/// type. DateTime accepts either DateTime or object. Any other enum value never matches, so
		/// its port always counts as changed.
		/// </summary>
		private static bool IsValueType(MqttValueType varType, Type userType)
		{
			switch (varType)
			{
				case MqttValueType.String:
					return userType == typeof(string);
				case MqttValueType.Bool:
					return userType == typeof(bool);
				case MqttValueType.Int64:
					return userType == typeof(Int64);
				case MqttValueType.Double:
					return userType == typeof(double);
				case MqttValueType.DateTime:
					return userType == typeof(DateTime) || userType == typeof(object);
				default:
					return false;
			}
		}

		/// <summary>
		/// Handles input and output ports removals
		/// </summary>
		/// <param name="unusedIds"></param>
		/// <param name="newIds"></param>
		private void HandlePortsToDelete(HashSet<string> unusedIds, HashSet<string> newIds)
		{
			// PortsWithId yields every port, so the Where keeps only output ports whose identifier
			// equals the prefix plus an unused id.
			IEnumerable<IDesignTimePort> findAllMatchWithPortIdsToDelete = unusedIds.SelectMany(x => PortsWithId(x), (id, port) => new
			{
				portIdentifier = id,
				port
			}).Where(x => x.port.Direction == PortDirection.Out && x.port.Identifier == MqttReceiverBlock.OutputPortIdentifierPrefix + x.portIdentifier)
				.Select(x => x.port);



			// Materialized into a list before RemovePorts changes the port collection the query
			// reads from.
			List<IDesignTimePort> portsToDelete = findAllMatchWithPortIdsToDelete.ToList();
			RemovePorts(portsToDelete);


			//ADD AND UPDATE
			List<IPortDescriptor> portsToAdd = new List<IPortDescriptor>();

			foreach (var id in newIds)
			{
				// Identifiers absent from the current list give null and are skipped.
				MqttReceiveBlockItemModel it = _receiveListOfValues.GetByIdentifier(id);

				if (it != null)
				{

					// The item identifier serves as the port suffix, the display name and the
					// identifier argument. Every port is an output in Active mode.
					var desc = CreateOutputDataPort(MqttReceiverBlock.OutputPortIdentifierPrefix + it.Identifier, it.Identifier, it.Identifier, it.ValueType, PortDirection.Out, AllowedPortModes.Active);

					// CreateOutputDataPort returns null for value types it does not map, so such
					// items get no port.
					if (desc != null)
					{
						desc.AddAttributes(new PortInputValuesUnqueuedAttribute());
						portsToAdd.Add(desc);
					}
				}
			}
			AddPorts(CreateDesignTimePorts(portsToAdd));


		}


		/// <summary>
		/// Create output port
		/// </summary>
		/// <param name="id"></param>
		/// <param name="displayName"></param>
		/// <param name="valueType"></param>
		/// <param name="direction"></param>
		/// <returns></returns>
		private static DataPortDescriptor CreateOutputDataPort(string id, string displayName, string identifier,
			MqttValueType valueType, PortDirection direction, AllowedPortModes mode)
		{
			// Maps each MqttValueType to its typed descriptor, passing the same trailing arguments
			// 1, 1 each time; an unmapped value gives null.
			DataPortDescriptor desc;
			switch (valueType)
			{
				case MqttValueType.Bool:
					desc = new BoolPortDescriptor(id, displayName, direction, mode,
						identifier, 1, 1);
					break;
				case MqttValueType.Int64:
					desc = new Int64PortDescriptor(id, displayName, direction, mode,
						identifier, 1, 1);
					break;
				case MqttValueType.Double:
					desc = new DoublePortDescriptor(id, displayName, direction, mode,
						identifier, 1, 1);
					break;
				case MqttValueType.String:
					desc = new StringPortDescriptor(id, displayName, direction, mode,
						identifier, 1, 1);
					break;
				case MqttValueType.DateTime:
					desc = new DateTimePortDescriptor(id, displayName, direction, mode,
						identifier, 1, 1);
					break;
				default: desc = null;
					break;
			}

			return desc;
		}
		/// <summary>
		/// Extract unique identifiers from the Receive List - needed for DIFF Algorith
		/// </summary>
		/// <param name="itemListModel"></param>
		/// <returns></returns>
		private static HashSet<string> MatchIdsToPorts(MqttReceiveBlockItemListModel itemListModel)
		{
			// A null list yields an empty set. Null entries are skipped, and repeated identifiers
			// collapse into one entry. Unlike the type check in UpdatePorts, empty identifiers are
			// kept here.
			var toReturn = new HashSet<string>();
			if (itemListModel == null)
			{
				return toReturn;
			}
			for (int i = 0; i < itemListModel.Count; i++)
			{
				var it = itemListModel[i];
				if (it != null)
				{
					toReturn.Add(it.Identifier);
				}
			}
			return toReturn;
		}

		/// <summary>
		/// DIFF Algorithm to find which identifiers are unused and which need to be added
		/// </summary>
		/// <param name="newIdsInNewState"></param>
		/// <param name="currentIds"></param>
		/// <param name="newIds"></param>
		/// <param name="unusedIds"></param>
		private static void ComputeAdditions(HashSet<string> newIdsInNewState, HashSet<string> currentIds, HashSet<string> newIds, HashSet<string> unusedIds)
		{
			// newIds gains each identifier of the new state missing from currentIds, and unusedIds
			// gains each identifier of currentIds missing from the new state. Neither output set
			// is cleared first, so callers can pre-seed them.
			foreach (var it in newIdsInNewState)
			{
				if (!currentIds.Contains(it))
				{
					newIds.Add(it);
				}
			}
			foreach (var it in currentIds)
			{
				if (!newIdsInNewState.Contains(it))
				{
					unusedIds.Add(it);
				}
			}
		}

		private IEnumerable<IDesignTimePort> PortsWithId(string id)
		{
			// Returns all ports whatever the id; the caller does the matching.
			return Ports;
		}

	}



}
