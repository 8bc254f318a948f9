/*
 * Contract for a DMX output controller with PortCount ports; the lists report settings such as
 * universes and send lengths, and ProcessNextTick is driven by DmxFunctionRepository's timer.
 */
using System.Collections.Generic;

namespace Torverex.Controllers.Dmx
{
	public interface IDmxController
	{
		int PortCount { get; }
		bool SupportsEpix { get; }
		bool SupportsDmxInput { get; }
		
		IReadOnlyList<bool> IsEpixEnabled { get; }
		IReadOnlyList<bool> IsConfiguredAsDmxInput { get; }
		IReadOnlyList<int> DmxUniverses { get; }
		IReadOnlyList<int> DmxSendLength { get; }

		void SendCustomDmxFrame(int port, byte startByte, byte[] data);
		unsafe bool ScheduleNextFrame(byte* data, int[] portDataOffsets, byte[] startBytes, long timestamp, uint frameId);
		void ProcessNextTick(long timestamp);
	}
}
