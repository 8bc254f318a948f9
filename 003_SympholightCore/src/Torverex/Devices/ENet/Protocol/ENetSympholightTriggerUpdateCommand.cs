using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Makes the addressed instance install its pending software update.
	/// </summary>
	public class ENetSympholightTriggerUpdateCommand : ENetSympholightCommand
	{
		public ENetSympholightTriggerUpdateCommand()
			: base(MessageLayer2Sympholight.SympholightTriggerUpdateCommand)
		{
		}
	}
}
