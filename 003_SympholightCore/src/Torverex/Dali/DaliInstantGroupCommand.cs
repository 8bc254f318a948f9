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

		/// <param name="targetMask">0 when the value becomes the group's target, 255 (DALI's MASK, no
		/// change) when it does not.</param>
		public DaliInstantGroupCommand(Guid groupId, GroupCommandType commandType, uint value, Guid deviceId, byte targetMask)
			: this(groupId, commandType, value, deviceId, targetMask == 0)
		{
		}

		/// <param name="gradient">The ramp gradient of a <see cref="GroupCommandType.RampByGradient"/> (0 for
		/// a direct value).</param>
		/// <param name="harvestingId">The daylight harvesting id the value belongs to.</param>
		public DaliInstantGroupCommand(Guid groupId, GroupCommandType commandType, uint value, Guid deviceId, double gradient, uint harvestingId, bool updateGroupTarget)
			: this(groupId, commandType, value, deviceId, updateGroupTarget)
		{
			Gradient = gradient;
			HarvestingId = harvestingId;
		}

		/// <summary>
		/// Announces a new daylight harvesting id to the group (<see cref="GroupCommandType.HarvestingId"/>).
		/// </summary>
		public DaliInstantGroupCommand(Guid groupId, uint harvestingId, GroupCommandType commandType)
			: this(groupId, commandType, harvestingId, Guid.Empty, false)
		{
			HarvestingId = harvestingId;
		}

		/// <summary>
		/// Addressing of the group with its initial values, after the reference ballast
		/// (<paramref name="deviceId"/>) (<see cref="GroupCommandType.CompleteGroupAddressing"/>).
		/// </summary>
		public DaliInstantGroupCommand(Guid groupId, GroupCommandType commandType, Guid deviceId, DaliInitialGroupValues initialValues)
			: this(groupId, commandType, 0u, deviceId, false)
		{
			InitialValues = initialValues;
		}

		public Guid GroupId { get; }

		public GroupCommandType CommandType { get; }

		public uint Value { get; }

		public Guid DeviceId { get; }

		public bool UpdateGroupTarget { get; }

		public double Gradient { get; }

		public uint HarvestingId { get; }

		public DaliInitialGroupValues InitialValues { get; }
	}
}
