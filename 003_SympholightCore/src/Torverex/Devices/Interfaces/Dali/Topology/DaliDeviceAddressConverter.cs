using System;
using System.ComponentModel;
using System.Globalization;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;

namespace Torverex.Devices.Interfaces.Dali.Topology
{
	/// <summary>
	/// Reads a DALI device address back from the text it writes (line/kind/short address, and
	/// /instance for an instance), as the show file keeps it.
	/// </summary>
	public sealed class DaliDeviceAddressConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (!(value is string text))
				return base.ConvertFrom(context, culture, value);

			var parts = text.Split('/');
			return new DaliDeviceAddress(Guid.Parse(parts[0]), (DaliProtocolType) Enum.Parse(typeof(DaliProtocolType), parts[1]), byte.Parse(parts[2], CultureInfo.InvariantCulture),
				parts.Length > 3 ? byte.Parse(parts[3], CultureInfo.InvariantCulture) : (byte) 255);
		}
	}
}
