namespace Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model
{
	/// <summary>
	/// The FADE TIME of a DALI ballast (IEC 62386-102): the time a level change takes, from
	/// none (0) up to 90.5 seconds (15).
	/// </summary>
	public enum DaliBallastFadeTime : byte
	{
		NoFade = 0,
		Fade0_7s = 1,
		Fade1_0s = 2,
		Fade1_4s = 3,
		Fade2_0s = 4,
		Fade2_8s = 5,
		Fade4_0s = 6,
		Fade5_7s = 7,
		Fade8_0s = 8,
		Fade11_3s = 9,
		Fade16_0s = 10,
		Fade22_6s = 11,
		Fade32_0s = 12,
		Fade45_3s = 13,
		Fade64_0s = 14,
		Fade90_5s = 15
	}
}
