using System;

namespace Torverex.Dali
{
	/// <summary>
	/// A command for a DALI group of the show (a virtual group of ballasts), sent at once to each
	/// member ballast on its line; <see cref="DeviceId"/> names a single ballast (identify, colour of
	/// one device) or the group's reference ballast.
	/// </summary>
	public sealed class DaliInstantGroupCommand
	{
		public enum GroupCommandType
		{
			Off,
			Up,
			Down,
			StepUp,
			StepDown,
			RecallMax,
			RecallMin,
			StepDownAndOff,
			OnAndStepUp,
			StepOn,
			StepOff,
			StepDownAndOn,
			JumpToMaximumLevel,
			JumpToMinimumLevel,
			JumpToStandbyPower,
			GoToLastActiveLevel,
			RecallLastLevel,
			GoToScene,
			RecallScene,
			Dapc,
			DirectArcValue,
			SceneArcValue,
			SceneRampArcValue,
			RampByGradient,
			ContinuousUp,
			ContinuousDown,
			StopFade,
			FadeTime,
			FadeRate,
			SetFadeTime,
			SetFadeRate,
			SetExtendedFadeTime,
			IdentifyGroup,
			IdentifyDevice,
			ColorTemperature,
			SetColorTemperature,
			SetMixedColorTemperature,
			SetColorHsl,
			AhslColor,
			SetDeviceColor,
			SetFailureStatus,
			InitialGroup,
			CompleteGroupAddressing,
			HarvestingId,
			Refresh,
			Reset
		}

		/// <param name="updateGroupTarget">Whether the command sets the group's target values (a
		/// user's command); false for values the group sets by itself (e.g. daylight harvesting).</param>
		public DaliInstantGroupCommand(Guid groupId, GroupCommandType commandType, uint value, Guid deviceId, bool updateGroupTarget)
		{
			GroupId = groupId;
			CommandType = commandType;
			Value = value;
			DeviceId = deviceId;
			UpdateGroupTarget = updateGroupTarget;
		}

		public Guid GroupId { get; }

		public GroupCommandType CommandType { get; }

		public uint Value { get; }

		public Guid DeviceId { get; }

		public bool UpdateGroupTarget { get; }
	}
}
