namespace Torverex.Devices.Contracts.Internal.Configuration.Types
{
	/// <summary>
	/// The type of a device of the system model.
	/// </summary>
	public interface ISystemDeviceType
	{
		string Name { get; }

		string Manufacturer { get; }

		string DisplayName { get; }
	}
}
