using System;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Interfaces.Dali.Topology;

namespace Torverex.Devices.Contracts.Internal.Interfaces.Dali
{
	/// <summary>
	/// A device found on a DALI line (a ballast, an input device or one instance of an input
	/// device), kept by its line and by the device manager.
	/// </summary>
	public interface ILiveDaliDevice : ILiveDevice
	{
		/// <summary>
		/// Where the device is: line engine, protocol type, short address and instance.
		/// </summary>
		DaliDeviceAddress Identifier { get; }

		/// <summary>
		/// The address the device answers on the line (the same as the identifier).
		/// </summary>
		DaliDeviceAddress RealDeviceAddress { get; }

		/// <summary>
		/// The system device type the device is shown as.
		/// </summary>
		ISystemDeviceType Type { get; }

		/// <summary>
		/// The input device (instance 255) an input instance belongs to; null otherwise.
		/// </summary>
		ILiveDaliDevice ParentLiveDevice { get; }

		bool HasSystemDevice { get; }

		bool IsCollision { get; }

		bool IsWaitForUpdate { get; }

		/// <summary>
		/// The state the device last reported, as text ("OK", "Lamp(s) failure", ...).
		/// </summary>
		string DeviceStatus { get; set; }

		event EventHandler HasSystemDeviceChanged;

		/// <summary>
		/// Whether the live values of the device can be edited may have changed.
		/// </summary>
		event EventHandler IsLivePropertyEditableChanged;

		/// <summary>
		/// A value the device reported changed.
		/// </summary>
		event EventHandler LivePropertyChanged;

		ISystemDevice GetSystemDevice();

		void SetIsOnline(bool isOnline);

		/// <summary>
		/// More than one device answers on the device's short address.
		/// </summary>
		void SetIsCollision(bool isCollision);

		/// <summary>
		/// The device's address collides with another and waits to be given a new one.
		/// </summary>
		void SetIsWaitForUpdate(bool isWaitForUpdate);
	}
}
