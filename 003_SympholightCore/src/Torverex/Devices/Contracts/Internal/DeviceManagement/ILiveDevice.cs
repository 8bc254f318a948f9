using System;
using Torverex.Contracts.Internal.Devices;

namespace Torverex.Devices.Contracts.Internal.DeviceManagement
{
	/// <summary>
	/// A device found at run time (on the network, a bus or this machine).
	/// </summary>
	public interface ILiveDevice
	{
		string Name { get; }

		LiveDeviceType DeviceType { get; }

		bool IsOnline { get; }

		bool IsAvailable { get; }

		IDeviceConfiguration DeviceConfiguration { get; }

		/// <summary>
		/// The device shows itself (identification) while this is on.
		/// </summary>
		bool IsDeviceNotificationEnabled { get; set; }

		event EventHandler IsOnlineChanged;

		event EventHandler IsAvailableChanged;

		event EventHandler NameChanged;

		/// <summary>
		/// The identifier that tells this device from all others of its type, as text (for
		/// example its hardware address).
		/// </summary>
		string GetIdentifierString();
	}
}
