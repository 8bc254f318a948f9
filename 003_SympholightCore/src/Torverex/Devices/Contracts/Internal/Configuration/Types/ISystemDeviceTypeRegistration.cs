namespace Torverex.Devices.Contracts.Internal.Configuration.Types
{
	/// <summary>
	/// Registers the device types the program knows of (controllers, interfaces, endpoints) with
	/// the system model, so that shows can name them.
	/// </summary>
	public interface ISystemDeviceTypeRegistration
	{
		/// <summary>
		/// Registers the types; a type registered before is not registered twice.
		/// </summary>
		void RegisterSystemModelTypes();
	}
}
