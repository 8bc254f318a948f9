using System;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// A point in time as carried in ENet messages (ticks of a <see cref="System.DateTime"/>).
	/// </summary>
	public struct ENetDateTime
	{
		public ENetDateTime(DateTime dateTime)
		{
			DateTime = dateTime;
		}

		public DateTime DateTime { get; }
	}
}
