using System;
using Torverex.Contracts.Internal.Common;

namespace Torverex.Contracts.Internal.Devices
{
	/// <summary>
	/// The configuration of a live device: values of described properties, as last reported by
	/// the device or edited here.
	/// </summary>
	public interface IDeviceConfiguration
	{
		StringPropertyDescriptor NameProperty { get; }

		/// <summary>
		/// Raised with the descriptor of the property whose value changed.
		/// </summary>
		event EventHandler<ValueEventArgs<PropertyDescriptorBase>> Changed;

		T GetPropertyValue<T>(PropertyDescriptor<T> descriptor);

		/// <summary>
		/// The value, or defaultValue when the configuration has no such property.
		/// </summary>
		T GetPropertyValueOrDefault<T>(PropertyDescriptor<T> descriptor, T defaultValue);

		/// <summary>
		/// An edit made here; false when the property cannot be written.
		/// </summary>
		bool SetPropertyValue<T>(PropertyDescriptor<T> descriptor, T value);

		bool CanWrite(PropertyDescriptorBase descriptor);

		/// <summary>
		/// Whether the configuration holds the property at all.
		/// </summary>
		bool HasProperty(PropertyDescriptorBase descriptor);

		/// <summary>
		/// The properties the configuration holds.
		/// </summary>
		System.Collections.Generic.IReadOnlyList<PropertyDescriptorBase> GetProperties();

		/// <summary>
		/// Sends the edited values to the device.
		/// </summary>
		void StartSaveConfiguration();
	}
}
