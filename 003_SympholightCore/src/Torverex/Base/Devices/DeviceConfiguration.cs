using System;
using System.Collections.Generic;
using Torverex.Contracts.Internal.Common;
using Torverex.Contracts.Internal.Devices;

namespace Torverex.Base.Devices
{
	/// <summary>
	/// Values of a device's registered properties. Values reported by the device are set through
	/// SetPropertyValueInternal; edits through SetPropertyValue mark the property dirty until the
	/// device confirms or the edit is dropped.
	/// </summary>
	public abstract class DeviceConfiguration : IDeviceConfiguration
	{
		private readonly object _sync = new object();
		private readonly Dictionary<PropertyDescriptorBase, object> _values = new Dictionary<PropertyDescriptorBase, object>();
		private readonly HashSet<PropertyDescriptorBase> _dirty = new HashSet<PropertyDescriptorBase>();

		protected DeviceConfiguration(StringPropertyDescriptor nameProperty)
		{
			NameProperty = nameProperty;
		}

		public StringPropertyDescriptor NameProperty { get; }

		public event EventHandler<ValueEventArgs<PropertyDescriptorBase>> Changed;

		public T GetPropertyValue<T>(PropertyDescriptor<T> descriptor)
		{
			return GetPropertyValueOrDefault(descriptor, descriptor.DefaultValue);
		}

		public T GetPropertyValueOrDefault<T>(PropertyDescriptor<T> descriptor, T defaultValue)
		{
			lock (_sync)
			{
				return _values.TryGetValue(descriptor, out var value) ? (T) value : defaultValue;
			}
		}

		/// <summary>
		/// An edit made here; refused when the property cannot be written.
		/// </summary>
		public bool SetPropertyValue<T>(PropertyDescriptor<T> descriptor, T value)
		{
			if (!CanWrite(descriptor))
				return false;

			lock (_sync)
			{
				_values[descriptor] = value;
				_dirty.Add(descriptor);
			}

			Changed?.Invoke(this, new ValueEventArgs<PropertyDescriptorBase>(descriptor));
			return true;
		}

		public bool IsPropertyDirty(PropertyDescriptorBase descriptor)
		{
			lock (_sync)
			{
				return _dirty.Contains(descriptor);
			}
		}

		public bool HasProperty(PropertyDescriptorBase descriptor)
		{
			lock (_sync)
				return _values.ContainsKey(descriptor);
		}

		public virtual bool CanWrite(PropertyDescriptorBase descriptor)
		{
			lock (_sync)
			{
				return (descriptor.Access & PropertyAccess.WriteOnly) != 0 && _values.ContainsKey(descriptor);
			}
		}

		/// <summary>
		/// Sends the edited values to the device.
		/// </summary>
		public virtual void StartSaveConfiguration()
		{
		}

		public IReadOnlyList<PropertyDescriptorBase> GetProperties()
		{
			lock (_sync)
			{
				return new List<PropertyDescriptorBase>(_values.Keys);
			}
		}

		protected void RegisterProperty(PropertyDescriptorBase descriptor)
		{
			lock (_sync)
			{
				if (!_values.ContainsKey(descriptor))
					_values[descriptor] = descriptor.DefaultValueObject;
			}
		}

		/// <summary>
		/// A value reported by the device; a pending edit of the property is kept.
		/// </summary>
		protected void SetPropertyValueInternal<T>(PropertyDescriptor<T> descriptor, T value)
		{
			bool changed;
			lock (_sync)
			{
				if (_dirty.Contains(descriptor))
					return;

				changed = !_values.TryGetValue(descriptor, out var oldValue) || !Equals(oldValue, value);
				_values[descriptor] = value;
			}

			if (changed)
				Changed?.Invoke(this, new ValueEventArgs<PropertyDescriptorBase>(descriptor));
		}

		/// <summary>
		/// Marks a property edited, or ends its edit; an edit that ends raises Changed, as the
		/// value is the device's again (e.g. the name the device took with it).
		/// </summary>
		protected void SetPropertyDirtyFlag(PropertyDescriptorBase descriptor, bool isDirty)
		{
			var ended = false;
			lock (_sync)
			{
				if (isDirty)
					_dirty.Add(descriptor);
				else
					ended = _dirty.Remove(descriptor);
			}

			if (ended)
				Changed?.Invoke(this, new ValueEventArgs<PropertyDescriptorBase>(descriptor));
		}
	}
}
