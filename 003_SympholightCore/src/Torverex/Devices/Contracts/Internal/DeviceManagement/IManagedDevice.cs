using System;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Types;

namespace Torverex.Devices.Contracts.Internal.DeviceManagement
{
	/// <summary>
	/// A device as the device manager keeps it: the device of the show (system device), the live
	/// device matched to it, or both.
	/// </summary>
	public interface IManagedDevice
	{
		ISystemDevice SystemDevice { get; }

		/// <summary>
		/// The id of the system device, Guid.Empty for a device not in the show.
		/// </summary>
		Guid SystemDeviceID { get; }

		ILiveDevice LiveDevice { get; }

		/// <summary>
		/// The type of the device in the show, or the one the live device was taken in with.
		/// </summary>
		ISystemDeviceType DeviceType { get; }

		string Name { get; }

		string DisplayName { get; set; }

		/// <summary>
		/// The name the live device reports; null without a live device.
		/// </summary>
		string LiveName { get; }

		/// <summary>
		/// True when the device belongs to the show (has a system device).
		/// </summary>
		bool IsShowElement { get; }

		bool IsOnline { get; }

		bool IsAvailable { get; }

		/// <summary>
		/// While set, the live device shows where it is (a controller blinks).
		/// </summary>
		bool IsDeviceNotificationEnabled { get; set; }

		event EventHandler<ValueChangedEventArgs<ILiveDevice>> LiveDeviceChanged;

		event EventHandler<ValueChangedEventArgs<ISystemDevice>> SystemDeviceChanged;

		event EventHandler IsOnlineChanged;

		event EventHandler IsAvailableChanged;

		event EventHandler<ValueChangedEventArgs<string>> DisplayNameChanged;

		/// <summary>
		/// The name the live device reports changed (or another live device was matched).
		/// </summary>
		event EventHandler<ValueChangedEventArgs<string>> LiveNameChanged;

		/// <summary>
		/// The live device asked for attention (its select button was pressed).
		/// </summary>
		event EventHandler DeviceNotificationOccurred;

		/// <summary>
		/// Puts a live device that is not in the show into it, as a new system device with the given
		/// id that names the live device.
		/// </summary>
		void AddToShow(Guid systemDeviceId);
	}
}
