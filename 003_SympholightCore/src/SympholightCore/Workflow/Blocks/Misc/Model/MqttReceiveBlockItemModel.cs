/*
 * Models one MQTT receive entry with three fields: an identifier, a topic and a value type. The
 * entry raises PropertyChanged when any field actually changes. The XmlAttribute markings make the
 * list model's XmlSerializer write each field as an attribute of the item element. The
 * parameterless constructor is what the deserializer uses to create instances before setting the
 * properties.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Torverex.Dali.Annotations;
using Sympholight.Workflow.ViewModel;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
	[Serializable]
	public class MqttReceiveBlockItemModel: INotifyPropertyChanged
	{
		private MqttValueType _valueType;

		private string _identifier;

		private string _topic;

		public MqttReceiveBlockItemModel(string identifier, MqttValueType valueType, string topic)
		{
			_valueType = valueType;
			_identifier = identifier;
			_topic = topic;
		}

		/// <remarks>Exists for serialization</remarks>
		public MqttReceiveBlockItemModel()
		{
		}

		/// <summary>
		/// Stored as an XML attribute named ValueType, so renaming the property changes the
		/// serialized format.
		/// </summary>
		[XmlAttribute(nameof(ValueType))]
		public MqttValueType ValueType
		{
			get => _valueType;
			set
			{
				// Setting the same value raises no event. The string properties below compare with
				// ordinal equality, so a null-to-null assignment is also skipped.
				if (_valueType == value) return;
				_valueType = value;
				OnPropertyChanged(nameof(ValueType));
			}
		}

		[XmlAttribute(nameof(Topic))]
		public string Topic
		{
			get => _topic;
			set
			{
				if (_topic == value) return;
				_topic = value;
				OnPropertyChanged(nameof(Topic));
			}
		}

		[XmlAttribute(nameof(Identifier))]
		public string Identifier
		{
			get => _identifier;
			set
			{
				if (_identifier == value) return;
				_identifier = value;
				OnPropertyChanged(nameof(Identifier));
			}
		}

		/// <summary>
		/// Raised with the property name after every real change to one of the three properties.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			// The null-conditional call means nothing happens when no handler is attached.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
