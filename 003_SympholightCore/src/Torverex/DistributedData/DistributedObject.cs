using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Torverex.DistributedData
{
	/// <summary>
	/// An object of a distributed repository, known by type and identifier, whose state is held in
	/// registered properties.
	/// </summary>
	public abstract class DistributedObject : INotifyPropertyChanged
	{
		private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

		protected DistributedObject(DistributedRepository owner, string type, string identifier)
		{
			Owner      = owner;
			Type       = type;
			Identifier = identifier;
		}

		public DistributedRepository Owner { get; }

		public string Type { get; protected set; }

		public string Identifier { get; }

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Tells the object that its properties were restored from elsewhere.
		/// </summary>
		public void Reload()
		{
			OnReload();
		}

		/// <summary>
		/// Hands the values set on the object to the distributed data. The hub is this instance,
		/// whose repository holds this very object, and its readers (the Art-Net and sACN outputs
		/// read the universes' values every frame) read the values in place: what is left is to
		/// tell the object, as when its repository's objects are restored.
		/// </summary>
		public void Commit()
		{
			Reload();
		}

		/// <summary>
		/// The values of the registered properties, as UTF-8 JSON keyed by property name.
		/// </summary>
		internal byte[] SaveProperties()
		{
			var values = new JObject();
			foreach (var property in _properties)
				values[property.Key] = ((IPropertyData)property.Value).Save();

			return Encoding.UTF8.GetBytes(values.ToString(Formatting.None));
		}

		/// <summary>
		/// Sets the registered properties from data made by <see cref="SaveProperties"/>; names that
		/// are not registered are ignored.
		/// </summary>
		internal void LoadProperties(byte[] data)
		{
			if (data == null || data.Length == 0)
				return;

			var values = JObject.Parse(Encoding.UTF8.GetString(data));
			foreach (var value in values)
			{
				if (_properties.TryGetValue(value.Key, out var property))
					((IPropertyData)property).Load(value.Value);
			}
		}

		protected IDistributedObjectProperty<TValueType> RegisterProperty<TValueType>(string propertyName, TValueType initialValue)
		{
			var property = new Property<TValueType>(this, propertyName, initialValue);
			_properties[propertyName] = property;
			return property;
		}

		protected IDistributedObjectListProperty<TValueType> RegisterListProperty<TValueType>(string propertyName)
		{
			var property = new ListProperty<TValueType>(this, propertyName);
			_properties[propertyName] = property;
			return property;
		}

		protected virtual void OnPropertyUpdate<TValueType>(IDistributedObjectProperty<TValueType> property, TValueType oldValue, TValueType newValue)
		{}

		protected virtual void OnPropertyListUpdate<TValueType>(IDistributedObjectListProperty<TValueType> property, IReadOnlyCollection<TValueType> oldList, IReadOnlyCollection<TValueType> newList)
		{}

		protected virtual void OnReload()
		{}

		protected abstract bool RequestTypeChange(string newType);

		private interface IPropertyData
		{
			JToken Save();

			void Load(JToken value);
		}

		private sealed class Property<TValueType> : IDistributedObjectProperty<TValueType>, IPropertyData
		{
			public JToken Save() => _value == null ? JValue.CreateNull() : JToken.FromObject(_value);

			public void Load(JToken value) => Value = value.ToObject<TValueType>();

			private readonly DistributedObject _owner;
			private TValueType _value;

			public Property(DistributedObject owner, string name, TValueType value)
			{
				_owner = owner;
				Name   = name;
				_value = value;
			}

			public string Name { get; }

			public TValueType Value
			{
				get => _value;
				set
				{
					var oldValue = _value;
					if (EqualityComparer<TValueType>.Default.Equals(oldValue, value))
						return;

					_value = value;
					_owner.OnPropertyUpdate(this, oldValue, value);
					_owner.PropertyChanged?.Invoke(_owner, new PropertyChangedEventArgs(Name));
				}
			}
		}

		private sealed class ListProperty<TValueType> : IDistributedObjectListProperty<TValueType>, IPropertyData
		{
			public JToken Save() => JToken.FromObject(_value);

			public void Load(JToken value) => Value = value.ToObject<TValueType[]>();

			private readonly DistributedObject _owner;
			private IReadOnlyCollection<TValueType> _value = Array.Empty<TValueType>();

			public ListProperty(DistributedObject owner, string name)
			{
				_owner = owner;
				Name   = name;
			}

			public string Name { get; }

			public IReadOnlyCollection<TValueType> Value
			{
				get => _value;
				set
				{
					var oldList = _value;
					_value = value?.ToArray() ?? Array.Empty<TValueType>();
					_owner.OnPropertyListUpdate(this, oldList, _value);
					_owner.PropertyChanged?.Invoke(_owner, new PropertyChangedEventArgs(Name));
				}
			}
		}
	}
}
