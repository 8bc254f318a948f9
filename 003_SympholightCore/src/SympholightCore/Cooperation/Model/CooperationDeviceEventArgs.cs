/*
 * Event data that carries cooperation devices. The single-device constructor wraps its device in a
 * one-element array.
 */
using System;

namespace SympholightCore.Cooperation.Model
{
	public sealed class CooperationDeviceEventArgs : EventArgs
	{
		private readonly CooperationDevice[] _devices;
		public CooperationDeviceEventArgs(CooperationDevice device)
		{
			_devices = new[] {device};
		}

		public CooperationDeviceEventArgs(CooperationDevice[] devices)
		{
			// The caller's array is kept by reference.
			_devices = devices;
		}

		public CooperationDevice[] Devices => _devices;
	}
}
