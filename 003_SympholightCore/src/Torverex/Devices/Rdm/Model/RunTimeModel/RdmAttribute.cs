namespace Torverex.Devices.Rdm.Model.RunTimeModel
{
	/// <summary>
	/// A typed value of an RDM element.
	/// </summary>
	public sealed class RdmAttribute<T> : RdmAttributeBase
	{
		public RdmAttribute(string identifier, T value)
			: base(identifier)
		{
			Value = value;
		}

		public T Value { get; set; }

		/// <summary>
		/// The run-time model of the device the attribute belongs to; null while it belongs to none.
		/// </summary>
		public RdmRunTimeModel RdmRunTimeModel => Parent?.Parent?.RunTimeModel;

		public override object GetValue()
		{
			return Value;
		}
	}
}
