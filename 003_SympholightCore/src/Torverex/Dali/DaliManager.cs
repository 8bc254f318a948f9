using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Devices.Contracts.Internal.Dali.Engine;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model;

namespace Torverex.Dali
{
	/// <summary>
	/// Keeps the engines of the DALI lines by line id, and the show's ballasts (virtual devices:
	/// line, address, colour type) and DALI groups (virtual groups of those ballasts) that group
	/// commands are sent to.
	/// </summary>
	public sealed class DaliManager : IDisposable
	{
		public enum DaliManagerState
		{
			Ready,
			Initializing
		}

		private sealed class VirtualDevice
		{
			public Guid LineId;
			public DaliBallastColorType ColorType;
			public DaliProtocolType ProtocolType;
			public byte ShortAddress;
			public string Name;
			public bool ValuesInitialized;
		}

		private sealed class VirtualGroup
		{
			public string Name;
			public HashSet<Guid> Members = new HashSet<Guid>();
		}

		private readonly Dictionary<Guid, IDaliLineEngine> _lines = new Dictionary<Guid, IDaliLineEngine>();
		private readonly Dictionary<Guid, VirtualDevice> _devices = new Dictionary<Guid, VirtualDevice>();
		private readonly Dictionary<Guid, VirtualGroup> _groups = new Dictionary<Guid, VirtualGroup>();
		private readonly Dictionary<Guid, Action<Guid, double>> _lightLevelActions = new Dictionary<Guid, Action<Guid, double>>();
		private readonly Dictionary<Guid, Action<Guid, double>> _hueLevelActions = new Dictionary<Guid, Action<Guid, double>>();
		private readonly Dictionary<Guid, Action<Guid, double>> _saturationLevelActions = new Dictionary<Guid, Action<Guid, double>>();
		private readonly Dictionary<Guid, Action<Guid, ushort>> _colorTemperatureActions = new Dictionary<Guid, Action<Guid, ushort>>();

		/// <summary>
		/// Initializing while group memberships are rebuilt, then Ready.
		/// </summary>
		public event EventHandler<DaliManagerState> ManagerStateChanged;

		/// <summary>
		/// A group's members were (re)built; the argument is the group id.
		/// </summary>
		public event EventHandler<Guid> VirtualGroupIsInitialized;

		/// <summary>
		/// Every ballast of a group has its levels read from the device; the argument is the group id.
		/// </summary>
		public event EventHandler<Guid> VirtualGroupBallastsReady;

		/// <summary>
		/// Creates the engine of a line (its thread is started by the caller); an existing line
		/// keeps its engine.
		/// </summary>
		public IDaliLineEngine AddDaliLine(Guid id, DaliLineInputType lineInputType, TaskManageType taskManageType)
		{
			lock (_lines)
			{
				if (!_lines.TryGetValue(id, out var engine))
					_lines[id] = engine = new DaliLineEngine(id, lineInputType, taskManageType);
				return engine;
			}
		}

		public IDaliLineEngine GetDaliLineEngine(Guid id)
		{
			lock (_lines)
			{
				return _lines.TryGetValue(id, out var engine) ? engine : null;
			}
		}

		public void RemoveDaliLine(Guid id)
		{
			IDaliLineEngine engine;
			lock (_lines)
			{
				if (!_lines.TryGetValue(id, out engine))
					return;
				_lines.Remove(id);
			}

			engine.StopEngineThread();
		}

		/// <summary>
		/// Removes the lines (their engines stop) and forgets the ballasts; the groups stay, as they
		/// belong to the layout, and get their ballasts back when these are added again.
		/// </summary>
		public void Clear()
		{
			IDaliLineEngine[] engines;
			lock (_lines)
			{
				engines = _lines.Values.ToArray();
				_lines.Clear();
				_devices.Clear();
			}

			foreach (var engine in engines)
				engine.StopEngineThread();
		}

		public void AddVirtualDevice(Guid id, Guid lineId, DaliBallastColorType colorType, DaliProtocolType protocolType, byte shortAddress, string name, bool doUpdateMemberInGroups)
		{
			lock (_lines)
			{
				_devices[id] = new VirtualDevice { LineId = lineId, ColorType = colorType, ProtocolType = protocolType, ShortAddress = shortAddress, Name = name };
			}

			if (doUpdateMemberInGroups)
				CreateBallastsMemberOfGroups(GroupsOf(id));
		}

		public void RemoveVirtualDevice(Guid id, bool doUpdateMemberInGroups)
		{
			Guid[] groups = GroupsOf(id);
			lock (_lines)
			{
				if (!_devices.Remove(id))
					return;
			}

			if (doUpdateMemberInGroups)
				CreateBallastsMemberOfGroups(groups);
		}

		public void UpdateVirtualDeviceDisplayName(Guid id, string name)
		{
			lock (_lines)
			{
				if (_devices.TryGetValue(id, out var device))
					device.Name = name;
			}
		}

		public void UpdateVirtualDeviceColorType(Guid id, DaliBallastColorType colorType, bool doUpdateMemberInGroups)
		{
			lock (_lines)
			{
				if (!_devices.TryGetValue(id, out var device))
					return;
				device.ColorType = colorType;
			}

			if (doUpdateMemberInGroups)
				CreateBallastsMemberOfGroups(GroupsOf(id));
		}

		public void UpdateVirtualDeviceShortAddress(Guid id, Guid lineId, DaliProtocolType protocolType, byte shortAddress, bool doUpdateMemberInGroups)
		{
			lock (_lines)
			{
				if (!_devices.TryGetValue(id, out var device))
					return;
				device.LineId = lineId;
				device.ProtocolType = protocolType;
				device.ShortAddress = shortAddress;
				device.ValuesInitialized = false;
			}

			if (doUpdateMemberInGroups)
				CreateBallastsMemberOfGroups(GroupsOf(id));
		}

		/// <summary>
		/// The line engine reported that it has read the ballast's levels.
		/// </summary>
		public void SetVirtualDeviceValuesInitialized(Guid id, bool initialized)
		{
			lock (_lines)
			{
				if (_devices.TryGetValue(id, out var device))
					device.ValuesInitialized = initialized;
			}

			if (initialized)
			{
				foreach (Guid groupId in GroupsOf(id).Where(CheckGroupRealBallastValuesAreInitialized))
					VirtualGroupBallastsReady?.Invoke(this, groupId);
			}
		}

		/// <summary>
		/// Whether every ballast of the group has its levels read from the device (false for an
		/// unknown or empty group).
		/// </summary>
		public bool CheckGroupRealBallastValuesAreInitialized(Guid groupId)
		{
			lock (_lines)
			{
				if (!_groups.TryGetValue(groupId, out var group))
					return false;
				var members = group.Members.Where(_devices.ContainsKey).ToList();
				return members.Count > 0 && members.All(m => _devices[m].ValuesInitialized);
			}
		}

		public void AddVirtualGroup(Guid id, string name, bool doUpdateMemberInGroups)
		{
			lock (_lines)
			{
				if (_groups.TryGetValue(id, out var group))
					group.Name = name;
				else
					_groups[id] = new VirtualGroup { Name = name };
			}

			if (doUpdateMemberInGroups)
				CreateBallastsMemberOfGroups(new[] { id });
		}

		public void RemoveVirtualGroup(Guid id, bool doUpdateMemberInGroups)
		{
			lock (_lines)
			{
				_groups.Remove(id);
			}
		}

		public void UpdateVirtualGroupDisplayName(Guid id, string name)
		{
			lock (_lines)
			{
				if (_groups.TryGetValue(id, out var group))
					group.Name = name;
			}
		}

		public void UpdateVirtualGroupMembers(Guid id, HashSet<Guid> members, bool doUpdateMemberInGroups)
		{
			lock (_lines)
			{
				if (!_groups.TryGetValue(id, out var group))
					_groups[id] = group = new VirtualGroup();
				group.Members = new HashSet<Guid>(members ?? new HashSet<Guid>());
			}

			if (doUpdateMemberInGroups)
				CreateBallastsMemberOfGroups(new[] { id });
		}

		public HashSet<Guid> GetVirtualDeviceIdsFromVirtualGroup(Guid groupId)
		{
			lock (_lines)
			{
				return _groups.TryGetValue(groupId, out var group)
					? new HashSet<Guid>(group.Members.Where(_devices.ContainsKey))
					: new HashSet<Guid>();
			}
		}

		/// <summary>
		/// The ballast test commands of single devices go to: the first ballast known (Guid.Empty
		/// when there is none).
		/// </summary>
		public Guid GetTestBallastGuid()
		{
			lock (_lines)
			{
				return _devices.Keys.FirstOrDefault();
			}
		}

		/// <summary>
		/// Rebuilds the memberships of all groups.
		/// </summary>
		public void CreateBallastsMemberOfGroups()
		{
			Guid[] groups;
			lock (_lines)
			{
				groups = _groups.Keys.ToArray();
			}

			CreateBallastsMemberOfGroups(groups);
		}

		public void RegisterVirtualGroupTargetLightLevelChangedAction(Guid groupId, Action<Guid, double> action) => Register(_lightLevelActions, groupId, action);

		public void UnregisterVirtualGroupTargetLightLevelChangedAction(Guid groupId) => Register(_lightLevelActions, groupId, null);

		public void RegisterVirtualGroupTargetHueLevelChangedAction(Guid groupId, Action<Guid, double> action) => Register(_hueLevelActions, groupId, action);

		public void UnregisterVirtualGroupTargetHueLevelChangedAction(Guid groupId) => Register(_hueLevelActions, groupId, null);

		public void RegisterVirtualGroupTargetSaturationLevelChangedAction(Guid groupId, Action<Guid, double> action) => Register(_saturationLevelActions, groupId, action);

		public void UnregisterVirtualGroupTargetSaturationLevelChangedAction(Guid groupId) => Register(_saturationLevelActions, groupId, null);

		public void RegisterVirtualGroupTargetColorTemperatureChangedAction(Guid groupId, Action<Guid, ushort> action) => Register(_colorTemperatureActions, groupId, action);

		public void UnregisterVirtualGroupTargetColorTemperatureChangedAction(Guid groupId) => Register(_colorTemperatureActions, groupId, null);

		/// <summary>
		/// Sends the command to each ballast of the group (identify and colour of a single device:
		/// to <see cref="DaliInstantGroupCommand.DeviceId"/> only), on the ballast's line by its short
		/// address. A command that sets the group's target level or colour temperature tells the
		/// registered actions. Commands that have no instant device command are not sent.
		/// </summary>
		public void ExecuteInstantGroupCommand(DaliInstantGroupCommand command)
		{
			if (command == null)
				return;

			DaliInstantDeviceCommand.InstantCommandType? type = ToDeviceCommandType(command.CommandType, out uint parameter, command.Value);
			List<KeyValuePair<IDaliLineEngine, VirtualDevice>> targets = new List<KeyValuePair<IDaliLineEngine, VirtualDevice>>();
			lock (_lines)
			{
				IEnumerable<Guid> ids = command.CommandType == DaliInstantGroupCommand.GroupCommandType.IdentifyDevice || command.CommandType == DaliInstantGroupCommand.GroupCommandType.SetDeviceColor
					? new[] { command.DeviceId }
					: _groups.TryGetValue(command.GroupId, out var group) ? group.Members : Enumerable.Empty<Guid>();
				foreach (Guid id in ids)
				{
					if (_devices.TryGetValue(id, out var device) && _lines.TryGetValue(device.LineId, out var engine))
						targets.Add(new KeyValuePair<IDaliLineEngine, VirtualDevice>(engine, device));
				}
			}

			if (type != null)
			{
				foreach (var target in targets)
					target.Key.ExecuteDeviceInstantCommand(new DaliInstantDeviceCommand(target.Value.ProtocolType, DaliAddressType.Short, target.Value.ShortAddress, type.Value, parameter));
			}

			if (!command.UpdateGroupTarget)
				return;

			switch (command.CommandType)
			{
				case DaliInstantGroupCommand.GroupCommandType.Dapc:
				case DaliInstantGroupCommand.GroupCommandType.DirectArcValue:
					Notify(_lightLevelActions, command.GroupId, (double) command.Value);
					break;
				case DaliInstantGroupCommand.GroupCommandType.ColorTemperature:
					Notify(_colorTemperatureActions, command.GroupId, (ushort) command.Value);
					break;
				case DaliInstantGroupCommand.GroupCommandType.SetColorTemperature:
					Notify(_colorTemperatureActions, command.GroupId, (ushort) DaliGeneric.MirekToKelvin(command.Value));
					break;
			}
		}

		/// <summary>
		/// The instant device command of a group command; colour temperatures in kelvin are sent in
		/// mirek.
		/// </summary>
		private static DaliInstantDeviceCommand.InstantCommandType? ToDeviceCommandType(DaliInstantGroupCommand.GroupCommandType type, out uint parameter, uint value)
		{
			parameter = value;
			switch (type)
			{
				case DaliInstantGroupCommand.GroupCommandType.Off:
				case DaliInstantGroupCommand.GroupCommandType.StepOff:
					return DaliInstantDeviceCommand.InstantCommandType.Off;
				case DaliInstantGroupCommand.GroupCommandType.Up:
					return DaliInstantDeviceCommand.InstantCommandType.Up;
				case DaliInstantGroupCommand.GroupCommandType.Down:
					return DaliInstantDeviceCommand.InstantCommandType.Down;
				case DaliInstantGroupCommand.GroupCommandType.StepUp:
					return DaliInstantDeviceCommand.InstantCommandType.StepUp;
				case DaliInstantGroupCommand.GroupCommandType.StepDown:
					return DaliInstantDeviceCommand.InstantCommandType.StepDown;
				case DaliInstantGroupCommand.GroupCommandType.RecallMax:
				case DaliInstantGroupCommand.GroupCommandType.JumpToMaximumLevel:
					return DaliInstantDeviceCommand.InstantCommandType.RecallMaxLevel;
				case DaliInstantGroupCommand.GroupCommandType.RecallMin:
				case DaliInstantGroupCommand.GroupCommandType.JumpToMinimumLevel:
					return DaliInstantDeviceCommand.InstantCommandType.RecallMinLevel;
				case DaliInstantGroupCommand.GroupCommandType.StepDownAndOff:
					return DaliInstantDeviceCommand.InstantCommandType.StepDownAndOff;
				case DaliInstantGroupCommand.GroupCommandType.OnAndStepUp:
				case DaliInstantGroupCommand.GroupCommandType.StepOn:
					return DaliInstantDeviceCommand.InstantCommandType.OnAndStepUp;
				case DaliInstantGroupCommand.GroupCommandType.GoToLastActiveLevel:
				case DaliInstantGroupCommand.GroupCommandType.RecallLastLevel:
					return DaliInstantDeviceCommand.InstantCommandType.GoToLastActiveLevel;
				case DaliInstantGroupCommand.GroupCommandType.GoToScene:
				case DaliInstantGroupCommand.GroupCommandType.RecallScene:
					return DaliInstantDeviceCommand.InstantCommandType.GoToScene;
				case DaliInstantGroupCommand.GroupCommandType.Dapc:
				case DaliInstantGroupCommand.GroupCommandType.DirectArcValue:
				case DaliInstantGroupCommand.GroupCommandType.SceneArcValue:
					return DaliInstantDeviceCommand.InstantCommandType.Direct;
				case DaliInstantGroupCommand.GroupCommandType.FadeTime:
				case DaliInstantGroupCommand.GroupCommandType.SetFadeTime:
					return DaliInstantDeviceCommand.InstantCommandType.SetFadeTime;
				case DaliInstantGroupCommand.GroupCommandType.FadeRate:
				case DaliInstantGroupCommand.GroupCommandType.SetFadeRate:
					return DaliInstantDeviceCommand.InstantCommandType.SetFadeRate;
				case DaliInstantGroupCommand.GroupCommandType.IdentifyGroup:
					return DaliInstantDeviceCommand.InstantCommandType.SetIdentify;
				case DaliInstantGroupCommand.GroupCommandType.IdentifyDevice:
					parameter = 1;
					return DaliInstantDeviceCommand.InstantCommandType.SetIdentify;
				case DaliInstantGroupCommand.GroupCommandType.ColorTemperature:
					parameter = DaliGeneric.KelvinToMirek(value);
					return DaliInstantDeviceCommand.InstantCommandType.SetTemporaryColourTemperatureTc;
				case DaliInstantGroupCommand.GroupCommandType.SetColorTemperature:
					return DaliInstantDeviceCommand.InstantCommandType.SetTemporaryColourTemperatureTc;
				default:
					return null;
			}
		}

		private Guid[] GroupsOf(Guid deviceId)
		{
			lock (_lines)
			{
				return _groups.Where(g => g.Value.Members.Contains(deviceId)).Select(g => g.Key).ToArray();
			}
		}

		private void CreateBallastsMemberOfGroups(Guid[] groupIds)
		{
			if (groupIds.Length == 0)
				return;

			ManagerStateChanged?.Invoke(this, DaliManagerState.Initializing);
			foreach (Guid groupId in groupIds)
				VirtualGroupIsInitialized?.Invoke(this, groupId);
			ManagerStateChanged?.Invoke(this, DaliManagerState.Ready);
		}

		private void Register<T>(Dictionary<Guid, T> actions, Guid groupId, T action) where T : class
		{
			lock (actions)
			{
				if (action == null)
					actions.Remove(groupId);
				else
					actions[groupId] = action;
			}
		}

		private static void Notify<T>(Dictionary<Guid, Action<Guid, T>> actions, Guid groupId, T value)
		{
			Action<Guid, T> action;
			lock (actions)
			{
				actions.TryGetValue(groupId, out action);
			}

			action?.Invoke(groupId, value);
		}

		public void Dispose()
		{
			IDaliLineEngine[] engines;
			lock (_lines)
			{
				engines = new List<IDaliLineEngine>(_lines.Values).ToArray();
				_lines.Clear();
			}

			foreach (var engine in engines)
				engine.StopEngineThread();
		}
	}
}
