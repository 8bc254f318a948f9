using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Restarts the addressed instance.
	/// </summary>
	public class ENetSympholightRestartCommand : ENetSympholightCommand
	{
		public ENetSympholightRestartCommand()
			: base(MessageLayer2Sympholight.SympholightRestartCommand)
		{
		}
	}
}
