using System;
using Torverex.Contracts.Internal.Common;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management.EventArgs;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Enet.Protocol;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;

namespace Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management
{
	/// <summary>
	/// A controller reached over ENet, as a live device that follows the remote device currently
	/// representing it on the network.
	/// </summary>
	public interface IManagedENetInterface : ILiveDevice
	{
		RemoteENetDevice Device { get; }

		ENetDeviceType ENetDeviceType { get; }

		bool IsConnected { get; }

		/// <summary>
		/// True when the remote device is this controller (same identity, possibly seen on
		/// another network port).
		/// </summary>
		bool Represents(RemoteENetDevice device);

		/// <summary>
		/// Asks the controller to reset itself; false when it cannot be reached.
		/// </summary>
		bool ResetDevice();

		/// <summary>
		/// Lets the controller show where it is (blink) while enabled.
		/// </summary>
		void SetEnableDeviceNotification(bool enable);

		/// <summary>
		/// The controller's select button was pressed.
		/// </summary>
		event EventHandler NotificationButtonPressed;

		bool SetRunlevel(ENetRunlevel runlevel);

		/// <summary>
		/// True when a newer firmware for the controller is at hand.
		/// </summary>
		bool IsFirmwareUpdateAvailable(out bool isCriticalUpdate, out IVersionNo newerVersion);

		/// <summary>
		/// Loads the newer firmware into the controller; false when there is none.
		/// </summary>
		bool UpdateFirmware(object token, bool retryOnError, bool ignorePreviousVersion);

		/// <summary>
		/// Queues a firmware image from the stream for upload to the controller; false when it
		/// cannot be queued.
		/// </summary>
		bool EnqueueFirmwareUpload(object token, string description, bool clearFileSystem, System.IO.Stream data);

		/// <summary>
		/// Queues a file (an update bundle) for upload to the controller, to be installed in the
		/// given run level; false when it cannot be queued.
		/// </summary>
		bool EnqueueFileUpload(object token, string fileName, string version, ENetRunlevel requiredRunlevel, bool clearFileSystem, byte[] data);

		/// <summary>
		/// The set of queued file transfers changed.
		/// </summary>
		event EventHandler<ValueEventArgs<object>> FileTransferChanged;

		event EventHandler<ENetFileTransferStateEventArgs> FileTransferStateChanged;

		event EventHandler<ENetFileTransferStatisticsEventArgs> FileTransferStatisticsChanged;

		/// <summary>
		/// Cancels the file transfers queued for the controller.
		/// </summary>
		void CancelFileTransfers();
	}
}
