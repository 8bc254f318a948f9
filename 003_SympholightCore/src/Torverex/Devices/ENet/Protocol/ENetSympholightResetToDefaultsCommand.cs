using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Resets the addressed instance to its default settings.
	/// </summary>
	public class ENetSympholightResetToDefaultsCommand : ENetSympholightCommand
	{
		public ENetSympholightResetToDefaultsCommand()
			: base(MessageLayer2Sympholight.SympholightResetToDefaultsCommand)
		{
		}
	}
}
