namespace Torverex.Devices.Contracts.Internal.Configuration.Types
{
	/// <summary>
	/// A kind of bus interface (a DMX output, the DMX input of a fixture...); the interfaces of
	/// devices are compared with it to tell their kind.
	/// </summary>
	public interface IBusInterfaceType
	{
		string Name { get; }
	}
}
