namespace Torverex.Contracts.Internal.Devices
{
	/// <summary>
	/// Describes a text property of at most MaxLength characters.
	/// </summary>
	public class StringPropertyDescriptor : PropertyDescriptor<string>
	{
		public StringPropertyDescriptor(string name, PropertyAccess access, bool isPrimary, string editor, string defaultValue, int maxLength = int.MaxValue)
			: base(name, access, isPrimary, editor, defaultValue)
		{
			MaxLength = maxLength;
		}

		public int MaxLength { get; }
	}
}
