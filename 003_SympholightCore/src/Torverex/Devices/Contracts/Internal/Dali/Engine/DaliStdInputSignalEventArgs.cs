using System;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;

namespace Torverex.Devices.Contracts.Internal.Dali.Engine
{
	/// <summary>
	/// An event of an instance of a DALI-2 input device (IEC 62386-103): the instance's address
	/// and type, and the system device the instance is assigned to.
	/// </summary>
	public class DaliStdInputSignalEventArgs : DaliInputSignalEventArgs
	{
		public DaliStdInputSignalEventArgs(Guid lineEngineId, Guid deviceId, DaliProtocolType protocolType, byte shortAddress, byte instanceNo,
			byte instanceType, Guid instanceId, ushort eventValue, ulong value, ulong valueMin, ulong valueMax, byte resolution, PushValueType pushValue)
			: base(lineEngineId, deviceId, protocolType, eventValue, value, valueMin, valueMax, resolution, pushValue)
		{
			ShortAddress = shortAddress;
			InstanceNo = instanceNo;
			InstanceType = instanceType;
			InstanceId = instanceId;
		}

		public byte ShortAddress { get; }

		public byte InstanceNo { get; }

		/// <summary>
		/// The instance type, numbered as in IEC 62386-103 (DaliInputInstanceTypeFilter).
		/// </summary>
		public byte InstanceType { get; }

		/// <summary>
		/// The system device the instance is assigned to (Guid.Empty if none).
		/// </summary>
		public Guid InstanceId { get; }
	}
}
