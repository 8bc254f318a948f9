using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Makes the addressed instance unload its show.
	/// </summary>
	public class ENetSympholightUnloadShowCommand : ENetSympholightCommand
	{
		public ENetSympholightUnloadShowCommand()
			: base(MessageLayer2Sympholight.SympholightUnloadShowCommand)
		{
		}
	}
}
