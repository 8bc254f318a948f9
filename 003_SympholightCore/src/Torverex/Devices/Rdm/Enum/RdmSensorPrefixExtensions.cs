namespace Torverex.Devices.Rdm.Enum
{
	public static class RdmSensorPrefixExtensions
	{
		/// <summary>
		/// The symbol written before the unit (empty for none and for the program's own members,
		/// "c" for centidegrees) and the factor a raw value is multiplied by.
		/// </summary>
		public static (string Prefix, double Factor) ToDescription(this RdmSensorPrefix prefix)
		{
			switch (prefix)
			{
				case RdmSensorPrefix.Deci: return ("d", 1e-1);
				case RdmSensorPrefix.CentiDegree: return ("c", 1e-2);
				case RdmSensorPrefix.Milli: return ("m", 1e-3);
				case RdmSensorPrefix.Micro: return ("\u00b5", 1e-6);
				case RdmSensorPrefix.Pico: return ("p", 1e-12);
				case RdmSensorPrefix.Femto: return ("f", 1e-15);
				case RdmSensorPrefix.Mega: return ("M", 1e6);
				default: return ("", 1.0);
			}
		}
	}
}
