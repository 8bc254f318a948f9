using System;
using log4net;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.Devices.Interfaces.Protocols.TiUsb.Management
{
	/// <summary>
	/// Drives the USB interfaces (LCE2, LCE3) through the TI USB driver service of the machine.
	/// The driver service is a Windows service outside this source tree; where it is not
	/// installed (always on this platform) the manager reports it unavailable, and enabling it
	/// finds no interfaces. The show name is kept for the interfaces' displays.
	/// </summary>
	[SingletonService(typeof(TiUsbManager))]
	public sealed class TiUsbManager : IDisposable
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof(TiUsbManager));

		private readonly object sync = new object();
		private bool isEnabled;
		private bool isDisposed;

		/// <summary>
		/// True when the TI USB driver service is installed on this machine.
		/// </summary>
		public static bool IsServiceAvailable()
		{
			return false;
		}

		public bool IsEnabled
		{
			get { lock (sync) return isEnabled; }
		}

		/// <summary>
		/// The name of the show shown on the interfaces' displays.
		/// </summary>
		public string ShowInfo { get; private set; } = string.Empty;

		/// <summary>
		/// Starts talking to the interfaces; <paramref name="exclusive"/> asks the service for
		/// exclusive access. Without the service nothing is enabled.
		/// </summary>
		public void Enable(bool exclusive)
		{
			lock (sync)
			{
				if (isDisposed)
					throw new ObjectDisposedException(nameof(TiUsbManager));
				if (isEnabled)
					return;
				if (!IsServiceAvailable())
				{
					Log.Info("TI USB driver service not available; no USB interfaces.");
					return;
				}

				isEnabled = true;
			}
		}

		public void Disable()
		{
			lock (sync)
				isEnabled = false;
		}

		public void SetShowInfo(string showName)
		{
			ShowInfo = showName ?? string.Empty;
		}

		public void Dispose()
		{
			lock (sync)
			{
				isEnabled = false;
				isDisposed = true;
			}
		}
	}
}
