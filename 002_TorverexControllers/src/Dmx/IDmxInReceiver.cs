/*
 * Receives DMX input frames with universe, optional timestamp and raw buffer.
 */
namespace Torverex.Controllers.Dmx
{
	public interface IDmxInReceiver
	{
		unsafe void HandleReceivedFrame(int universe, long? timestamp, byte startByte, int receivedLength, byte* buffer);
	}
}
