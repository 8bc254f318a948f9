using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Contracts.Internal.Common;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.Contracts.Internal.Interfaces.RemoteControl;
using Torverex.Devices.DeviceManagement;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.Devices.Interfaces.Protocols.ENet.Management
{
	/// <summary>
	/// Keeps one remote-control client per other Sympholight instance and raises the login and
	/// licence-sharing events of every client with the client as value. All clients of this
	/// instance sign their commands for one session.
	/// </summary>
	[SingletonService(typeof(IRemoteInstanceManager))]
	public class RemoteInstanceManager : IRemoteInstanceManager
	{
		private readonly List<IRemoteControlClient> clients = new List<IRemoteControlClient>();

		private readonly object sync = new object();

		public event EventHandler<ValueEventArgs<IRemoteControlClient>> LoginFailed;

		public event EventHandler<ValueEventArgs<IRemoteControlClient>> LoginSucceeded;

		public event EventHandler<ValueEventArgs<IRemoteControlClient>> ShareLicenseChanged;

		/// <summary>
		/// The session the clients of this instance sign their commands for.
		/// </summary>
		public Guid SessionIdentifier { get; } = Guid.NewGuid();

		public IRemoteControlClient GetRemoteControl(LiveDevice liveDevice)
		{
			lock (sync)
				return clients.FirstOrDefault(client => client.IsResponsibleFor(liveDevice));
		}

		public IRemoteControlClient GetRemoteControl(Torverex.Devices.Contracts.Internal.DeviceManagement.ILiveDevice liveDevice) => GetRemoteControl(liveDevice as LiveDevice);

		/// <summary>
		/// Takes the client of a newly found instance; a client already kept is not added again.
		/// </summary>
		internal void AddClient(IRemoteControlClient client)
		{
			lock (sync)
			{
				if (clients.Contains(client))
					return;
				clients.Add(client);
			}

			client.LoginFailed += OnLoginFailed;
			client.LoginSucceeded += OnLoginSucceeded;
			client.ShareLicenseChanged += OnShareLicenseChanged;
		}

		/// <summary>
		/// Drops the client of an instance that is gone; its events are no longer raised here.
		/// </summary>
		internal void RemoveClient(IRemoteControlClient client)
		{
			lock (sync)
			{
				if (!clients.Remove(client))
					return;
			}

			client.LoginFailed -= OnLoginFailed;
			client.LoginSucceeded -= OnLoginSucceeded;
			client.ShareLicenseChanged -= OnShareLicenseChanged;
		}

		private void OnLoginFailed(object sender, EventArgs e) => LoginFailed?.Invoke(this, new ValueEventArgs<IRemoteControlClient>((IRemoteControlClient)sender));

		private void OnLoginSucceeded(object sender, EventArgs e) => LoginSucceeded?.Invoke(this, new ValueEventArgs<IRemoteControlClient>((IRemoteControlClient)sender));

		private void OnShareLicenseChanged(object sender, EventArgs e) => ShareLicenseChanged?.Invoke(this, new ValueEventArgs<IRemoteControlClient>((IRemoteControlClient)sender));
	}
}
