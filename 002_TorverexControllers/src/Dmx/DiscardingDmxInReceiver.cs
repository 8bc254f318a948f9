/*
 * Default IDmxInReceiver registered as a singleton; HandleReceivedFrame does nothing with any
 * received input frame.
 */
using Torverex.Fundamentals;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.Controllers.Dmx
{
	[SingletonService(true, typeof(IDmxInReceiver))]
	internal sealed unsafe class DiscardingDmxInReceiver : IDmxInReceiver
	{
		public void HandleReceivedFrame(int universe, long? timestamp, byte startByte, int receivedLength, byte* buffer)
		{
		}
	}
}
