namespace Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model
{
	/// <summary>
	/// How a DALI ballast maps its arc power levels (1 to 254) to light output: the standard
	/// logarithmic curve of IEC 62386-102 (the number is the ballast's DIMMING CURVE value) or the
	/// linear one.
	/// </summary>
	public enum DaliBallastDimmingCurveType : byte
	{
		Logarithmic = 0,
		Linear = 1,

		/// <summary>
		/// The ballast has not told its curve (yet).
		/// </summary>
		NotDefined = 255
	}
}
