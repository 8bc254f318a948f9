namespace Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model
{
	/// <summary>
	/// The FADE RATE of a DALI ballast (IEC 62386-102): steps per second when dimming up or down,
	/// from 358 (1) to 2.8 (15).
	/// </summary>
	public enum DaliBallastFadeRate : byte
	{
		Rate358 = 1,
		Rate253 = 2,
		Rate179 = 3,
		Rate127 = 4,
		Rate89 = 5,
		Rate63 = 6,
		Rate45 = 7,
		Rate32 = 8,
		Rate22 = 9,
		Rate16 = 10,
		Rate11 = 11,
		Rate8 = 12,
		Rate6 = 13,
		Rate4 = 14,
		Rate3 = 15
	}
}
