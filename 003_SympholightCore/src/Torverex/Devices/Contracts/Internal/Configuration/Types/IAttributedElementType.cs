namespace Torverex.Devices.Contracts.Internal.Configuration.Types
{
	/// <summary>
	/// The type of an element of the system model, named as files and shows name it.
	/// </summary>
	public interface IAttributedElementType
	{
		string Name { get; }
	}
}
