using System;

namespace Torverex.Devices.Rdm.Model.RunTimeModel
{
	/// <summary>
	/// A value of an RDM element, as last read from the device.
	/// </summary>
	public abstract class RdmAttributeBase
	{
		protected RdmAttributeBase(string identifier)
		{
			Identifier = identifier;
		}

		public string Identifier { get; }

		/// <summary>
		/// The element (parameter) the attribute belongs to.
		/// </summary>
		public RdmElement Parent { get; internal set; }

		public abstract object GetValue();

		public object GetCurrentValue()
		{
			return GetValue();
		}

		public string GetTextValue()
		{
			return Convert.ToString(GetValue(), System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
