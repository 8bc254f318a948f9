namespace Torverex.Devices.Contracts.Internal.Interfaces.RemoteControl
{
	/// <summary>
	/// Sends the remote-control commands of the authoring tool to one other Sympholight instance,
	/// signed with the password of that instance, and shares the licence with it.
	/// </summary>
	public interface IRemoteControlClient
	{
		string Name { get; }

		event System.EventHandler LoginFailed;

		event System.EventHandler LoginSucceeded;

		event System.EventHandler ShareLicenseChanged;

		bool IsCurrentlySharingLicense { get; }

		bool IsResponsibleFor(Torverex.Devices.DeviceManagement.LiveDevice liveDevice);

		void SendShareLicenseRequest();

		void SendShareLicenseRelease();

		void SendRestartCommand();

		void SendTriggerUpdateCommand();

		void SendResetToDefaultsCommand();

		void SendMuteCommand(bool doMute);

		void SendUnloadShowCommand();
	}
}
