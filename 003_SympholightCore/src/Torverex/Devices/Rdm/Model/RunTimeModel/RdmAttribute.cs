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

		public T Value { get; internal set; }

		public override object GetValue()
		{
			return Value;
		}
	}
}
