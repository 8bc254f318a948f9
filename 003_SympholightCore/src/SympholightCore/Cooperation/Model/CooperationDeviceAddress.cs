/*
 * Pairs a Guid with a cooperation device. The constructor sets both, and both stay settable
 * afterwards.
 */
using System;

namespace SympholightCore.Cooperation.Model
{
	public sealed class CooperationDeviceAddress
	{
		private Guid _uid;
		private CooperationDevice _cooperationDevice;
		public CooperationDeviceAddress(Guid uid, CooperationDevice cooperationDevice)
		{
			Uid = uid;
			CooperationDevice = cooperationDevice;
		}

		/// <summary>
		/// Gets or sets uid.
		/// </summary>
		public Guid Uid
		{
			get => _uid;
			set => _uid = value;
		}

		/// <summary>
		/// Gets or sets cooperationDevice.
		/// </summary>
		public CooperationDevice CooperationDevice
		{
			get => _cooperationDevice;
			set => _cooperationDevice = value;
		}

		/// <summary>
		/// Only the Guid is checked, so an address whose Uid is Guid.Empty counts as empty even
		/// when a device is set.
		/// </summary>
		public bool IsEmptyOrDefault()
		{
			return Uid == Guid.Empty;
		}
	}
}
