using System.Collections.ObjectModel;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Types;

namespace Torverex.Devices.Interfaces.Dali
{
	/// <summary>
	/// All system device types of devices on a DALI line: the ballast, the OSM inputs and the
	/// DALI-2 input devices with their instances.
	/// </summary>
	public static class DaliTypes
	{
		public static readonly ReadOnlyCollection<ISystemDeviceType> TypeCollection = new ReadOnlyCollection<ISystemDeviceType>(new ISystemDeviceType[]
		{
			DaliBallastType.DaliBallast,
			DaliOsmInputTypes.DaliButton,
			DaliOsmInputTypes.DaliPir,
			DaliOsmInputTypes.DaliLightSensor,
			DaliOsmInputTypes.DaliInvalidInput,
			DaliStdInputTypes.DaliStdInputDevice,
			DaliStdInputTypes.DaliStdInputGeneric,
			DaliStdInputTypes.DaliStdInputPushButton,
			DaliStdInputTypes.DaliStdInputAbsolute,
			DaliStdInputTypes.DaliStdInputOccupancySensor,
			DaliStdInputTypes.DaliStdInputLightSensor
		});

		public static bool IsDaliDeviceType(ISystemDeviceType type)
		{
			return type != null && TypeCollection.Contains(type);
		}

		public static bool IsDaliDevice(ISystemDevice device)
		{
			return device != null && IsDaliDeviceType(device.Type);
		}
	}
}
