using System;
using System.Net.NetworkInformation;

namespace Torverex.Base.Net
{
	/// <summary>
	/// Tells when an address of a network adapter of this machine changed, or an adapter came up
	/// or went down.
	/// </summary>
	public static class ExtendedNetworkChange
	{
		private static EventHandler _networkAddressChanged;

		public static event EventHandler NetworkAddressChanged
		{
			add
			{
				lock (typeof(ExtendedNetworkChange))
				{
					if (_networkAddressChanged == null)
					{
						NetworkChange.NetworkAddressChanged      += OnNetworkChanged;
						NetworkChange.NetworkAvailabilityChanged += OnNetworkChanged;
					}

					_networkAddressChanged += value;
				}
			}
			remove
			{
				lock (typeof(ExtendedNetworkChange))
				{
					_networkAddressChanged -= value;
					if (_networkAddressChanged == null)
					{
						NetworkChange.NetworkAddressChanged      -= OnNetworkChanged;
						NetworkChange.NetworkAvailabilityChanged -= OnNetworkChanged;
					}
				}
			}
		}

		/// <summary>
		/// Mono raises both events of one change on pool threads at the same time; the handlers
		/// run for one of them at a time, so that each sees what the one before did.
		/// </summary>
		private static void OnNetworkChanged(object sender, EventArgs e)
		{
			lock (Changes)
			{
				_networkAddressChanged?.Invoke(sender, EventArgs.Empty);
			}
		}

		private static readonly object Changes = new object();
	}
}
