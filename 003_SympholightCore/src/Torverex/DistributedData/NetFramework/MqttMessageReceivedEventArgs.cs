using System;

namespace Torverex.DistributedData.NetFramework
{
	/// <summary>
	/// A message received for a subscribed MQTT topic.
	/// </summary>
	public sealed class MqttMessageReceivedEventArgs : EventArgs
	{
		public MqttMessageReceivedEventArgs(string topic, byte[] payload)
		{
			Topic   = topic;
			Payload = payload;
		}

		public string Topic { get; }

		public byte[] Payload { get; }
	}
}
