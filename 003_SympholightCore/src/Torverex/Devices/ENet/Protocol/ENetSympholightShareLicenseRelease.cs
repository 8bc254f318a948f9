using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Gives a shared licence back to the instance that shares it.
	/// </summary>
	public class ENetSympholightShareLicenseRelease : ENetSympholightCommand
	{
		public ENetSympholightShareLicenseRelease()
			: base(MessageLayer2Sympholight.SympholightShareLicenseRelease)
		{
		}
	}
}
