/*
 * Describes one value a sender block publishes: its identifier, MQTT value type, topic and retain
 * flag, each written as an XML attribute when the owning list is serialized. Each setter returns
 * early when the value is unchanged and otherwise raises PropertyChanged with the property name,
 * so bound views refresh only on real changes.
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
	public class MqttSendBlockItemModel : INotifyPropertyChanged
	{


		#region Properties

		private MqttValueType _valueType;

		[XmlAttribute("ValueType")]
		public MqttValueType ValueType
		{
			get { return _valueType; }
			set
			{
				// Equals on the boxed enum values compares them by value, so setting the same type
				// raises no notification.
				if (Equals(_valueType, value))
				{
					return;
				}
				_valueType = value;
				OnPropertyChanged();
			}
		}


		private string _topic;

		[XmlAttribute("Topic")]
		public string Topic
		{
			get { return _topic; }
			set
			{
				if (Equals(_topic, value))
				{
					return;
				}
				_topic = value;
				OnPropertyChanged();
			}
		}

		private string _identifier;

		[XmlAttribute("Identifier")]
		public string Identifier
		{
			get { return _identifier; }
			set
			{
				if (Equals(_identifier, value))
				{
					return;
				}
				_identifier = value;
				OnPropertyChanged();
			}
		}





		private bool _isRetain;

		[XmlAttribute("IsRetain")]
		public bool IsRetain
		{
			get
			{
				return _isRetain;
			}
			set
			{
				if (_isRetain == value)
				{
					return;
				}
				_isRetain = value;
				OnPropertyChanged();
			}
		}





		#endregion Properties

		#region Constructors / Destructor

		/// <summary>
		/// Assigns the backing fields directly, so construction raises no PropertyChanged. The
		/// parameterless constructor below exists for XmlSerializer, which needs one to create
		/// items while reading.
		/// </summary>
		public MqttSendBlockItemModel(string identifier, MqttValueType valueType, string topic,
			bool isRetain)
		{
			_valueType = valueType;
			_identifier = identifier;
			_topic = topic;
			_isRetain = isRetain;
		}


		/// <summary>
		/// Default Constructor
		/// </summary>
		public MqttSendBlockItemModel()
		{

		}

		#endregion Constructors / Destructor



		#region implementation of INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
		{
			// CallerMemberName fills in the calling property's name. The null-conditional call
			// skips raising when no handler is attached.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion
	}
}
