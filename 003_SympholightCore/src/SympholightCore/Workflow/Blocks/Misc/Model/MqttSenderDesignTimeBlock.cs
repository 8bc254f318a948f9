/*
 * Keeps the input ports of an MQTT sender block in step with the send items stored in
 * MqttSenderBlock.MqttValuesSetup. Construction seeds or loads the list and builds the ports;
 * after _initialized is set, edits of the list trigger a rebuild. UpdatePorts removes ports whose
 * data type no longer fits their item and diffs identifiers against _inputPortsIds. It then
 * removes input ports of dropped identifiers, adds passive input ports for new or retyped ones,
 * and sorts. The dongle subscription made in the constructor is released in OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sympholight.Workflow.ViewModel;
using SympholightCore.Workflow.Blocks.Modbus.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Base;
using Torverex.Base.Protection;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
	public class MqttSenderDesignTimeBlock : DesignTimeBlock
	{
		#region Private
		/// <summary>
		/// Remains false until the constructor has built the ports, which keeps OnPropertyChanged
		/// from rebuilding during setup.
		/// </summary>
		private readonly bool _initialized;
		private MqttSendBlockItemListModel _receiveListOfValues;
		/// <summary>
		/// Identifiers from the last rebuild, used as the "before" side of the diff.
		/// </summary>
		private HashSet<string> _inputPortsIds = new HashSet<string>();
		private readonly IDongleService _dongle = IoC.Get<IDongleService>();
		#endregion


		#region c`tor/d`tor
		public MqttSenderDesignTimeBlock(IDesignTimeWorkflowModel owner, double posX, double posY, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
			: base(owner, MqttSenderBlock.Type, posX, posY, tabView, blockId, scheduleMode, scheduleInstance,80)
		{
			_initialized = false;

			// A block whose flag is already true keeps its stored list. Otherwise it gets the
			// shared Empty list, which is also written back to the property.
			var hasDefinedPorts = this.GetPropertyValue<bool, bool>(MqttSenderBlock.HasDefinedPorts);
			if (hasDefinedPorts)
			{
				_receiveListOfValues = this.GetPropertyValue<MqttSendBlockItemListModel, MqttSendBlockItemListModel>(MqttSenderBlock.MqttValuesSetup);
			}
			else
			{
				_receiveListOfValues = MqttSendBlockItemListModel.Empty;
				this.SetPropertyValue<MqttSendBlockItemListModel, MqttSendBlockItemListModel>(MqttSenderBlock.MqttValuesSetup, _receiveListOfValues);
			}

			this.SetPropertyValue<bool, bool>(MqttSenderBlock.HasDefinedPorts, true);

			// Called directly because the property change guard is still closed at this point.
			UpdatePorts();
			UpdateTargetDisplayName();
			_dongle.DongleLevelChanged += Dongle_DongleLevelChanged;
			_initialized = true;
		}
		#endregion

		protected override void OnDestroy()
		{
			// Must mirror the subscription in the constructor, or the dongle service keeps this
			// block reachable and updating.
			_dongle.DongleLevelChanged -= Dongle_DongleLevelChanged;
			base.OnDestroy();
		}

		private void Dongle_DongleLevelChanged(object sender, Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<Torverex.Base.Protection.SympholightDongleFeatures> e)
		{
			UpdateTargetDisplayName();
		}

		private void UpdateTargetDisplayName()
		{
			// An empty target name when PanelX is licensed, else the legacy edition label.
			TargetDisplayName = _dongle.DongleLevel.HasFlag(Torverex.Base.Protection.SympholightDongleFeatures.PanelX) ? string.Empty : Loc.Explorer.module_DongleM.explorer_moduleView_legacyEdition;
		}

		protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
		{
			base.OnPropertyChanged(property);

			if (!_initialized)
				return;

			// Only a change of the send list leads to a port rebuild.
			if (property.Descriptor == MqttSenderBlock.MqttValuesSetup)
			{
				_receiveListOfValues = this.GetPropertyValue<MqttSendBlockItemListModel, MqttSendBlockItemListModel>(MqttSenderBlock.MqttValuesSetup);
				UpdatePorts();
			}
		}
		private void UpdatePorts()
		{


			HashSet<string> currentIds = new HashSet<string>();
			IList<IDesignTimePort> portsToDel = new List<IDesignTimePort>();
			// Retyped ports are removed here and their ids kept, so they come back with the new
			// type. An empty list skips this loop, and the diff below then removes every earlier
			// port.
			foreach (var it in _receiveListOfValues)
			{
				var id = it.Identifier;

				if (!string.IsNullOrEmpty(id))
				{
					// Input port ids are "p_" plus the item identifier. A missing port gives null,
					// which the cast lets through.
					var port = (DesignTimeDataPort)GetPort(MqttSenderBlock.InputPortIdentifierPrefix + id);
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


			// Seeding both sets with the retyped ids forces their re-creation. Their removal is
			// already done, so they match no port in HandlePortsToDelete.
			var newIds = new HashSet<string>(currentIds);
			var unusedIds = new HashSet<string>(currentIds);

			var newIdsInNew = MatchIdsToPorts(_receiveListOfValues);
			// Example: previous ids {x} and new list {x, y} with no retyped ports. Then newIds={y}
			// and unusedIds is empty, so only p_y is added and p_x stays.
			ComputeAdditions(newIdsInNew, _inputPortsIds, newIds, unusedIds);
			_inputPortsIds = newIdsInNew;



			HandlePortsToDelete(unusedIds, newIds);
			SortPortsByIdentifier();
		}

		/// <summary>
		/// Checks a port's value type against an MQTT value type. DateTime items get an
		/// ObjectPortDescriptor in CreateInputDataPort, and here DateTime accepts typeof(object) as
		/// well as typeof(DateTime).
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
			// DELETE
			List<IDesignTimePort> portsToDelete = new List<IDesignTimePort>();

			// Collects every input port whose identifier is the prefix plus an unused id, before
			// any removal changes Ports.
			foreach (var id in unusedIds)
			{
				string ident = id;
				for (int i = 0; i < Ports.Count; i++)
				{
					var port = Ports[i];
					if (port.Direction == PortDirection.In && port.Identifier == (MqttSenderBlock.InputPortIdentifierPrefix + ident))
					{
						portsToDelete.Add(port);
					}
				}
			}
			RemovePorts(portsToDelete);


			//ADD AND UPDATE
			List<IPortDescriptor> portsToAdd = new List<IPortDescriptor>();

			foreach (var id in newIds)
			{
				// Null when the identifier is no longer in the send list; such ids add nothing.
				MqttSendBlockItemModel it = _receiveListOfValues.GetByIdentifier(id);

				if (it != null)
				{

					// Inputs are created in Passive mode, with the identifier used as suffix,
					// display name and identifier argument.
					var desc = CreateInputDataPort(MqttSenderBlock.InputPortIdentifierPrefix + it.Identifier, it.Identifier, it.Identifier, it.ValueType, PortDirection.In, AllowedPortModes.Passive);
					// Skips items whose value type CreateInputDataPort does not map.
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
		/// Create input port
		/// </summary>
		/// <param name="id"></param>
		/// <param name="displayName"></param>
		/// <param name="valueType"></param>
		/// <param name="direction"></param>
		/// <returns></returns>
		private static DataPortDescriptor CreateInputDataPort(string id, string displayName, string identifier,
			MqttValueType valueType, PortDirection direction, AllowedPortModes mode)
		{
			// Returns the typed descriptor for each value type and null for any other. DateTime is
			// the one case that uses ObjectPortDescriptor.
			switch (valueType)
			{
				case MqttValueType.Bool:
					return new BoolPortDescriptor(id, displayName, direction, mode,
						identifier, 1, 1);
				case MqttValueType.Int64:
					return new Int64PortDescriptor(id, displayName, direction, mode,
						identifier, 1, 1);
				case MqttValueType.Double:
					return new DoublePortDescriptor(id, displayName, direction, mode,
						identifier, 1, 1);
				case MqttValueType.String:
					return new StringPortDescriptor(id, displayName, direction, mode,
						identifier, 1, 1);
				case MqttValueType.DateTime:
					return new ObjectPortDescriptor(id, displayName, direction, mode,
						identifier, 1, 1);
				default:
					return null;
			}
		}

		/// <summary>
		/// Extract unique identifiers from the Receive List - needed for DIFF Algorith
		/// </summary>
		/// <param name="itemListModel"></param>
		/// <returns></returns>
		private static HashSet<string> MatchIdsToPorts(MqttSendBlockItemListModel itemListModel)
		{
			// Returns an empty set for a null list, skips null items and keeps one entry per
			// distinct identifier.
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
			// Two one-way set differences: new minus current goes into newIds, and current minus
			// new goes into unusedIds. Both are appended to, keeping the ids the caller placed
			// there.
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
	}
}
