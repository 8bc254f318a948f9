using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Asks the addressed instance for a challenge with which the next commands are signed.
	/// </summary>
	public class ENetSympholightChallengeRequest : ENetSympholightCommand
	{
		public ENetSympholightChallengeRequest()
			: base(MessageLayer2Sympholight.SympholightChallengeRequest)
		{
		}
	}
}
