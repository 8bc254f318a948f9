using System;

namespace Torverex.Contracts.Internal.Devices
{
	/// <summary>
	/// The configuration of a live device: values of described properties, as last reported by
	/// the device or edited here.
	/// </summary>
	public interface IDeviceConfiguration
	{
		StringPropertyDescriptor NameProperty { get; }

		event EventHandler Changed;

		T GetPropertyValue<T>(PropertyDescriptor<T> descriptor);

		/// <summary>
		/// The value, or defaultValue when the configuration has no such property.
		/// </summary>
		T GetPropertyValueOrDefault<T>(PropertyDescriptor<T> descriptor, T defaultValue);
	}
}
