/*
 * Holds one editable MQTT value entry for the receive block's configuration list: an identifier, a
 * value type and a topic. Before accepting a new identifier, the setter asks the owning
 * configuration view model whether the name is free. Type and topic changes are taken as given.
 * Every accepted change raises PropertyChanged so bound views refresh.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Torverex.Dali.Annotations;

namespace Sympholight.Workflow.ViewModel
{
    public class MqttReceiveBlockItemViewModel : INotifyPropertyChanged
    {
        private readonly MqttReceiveBlockConfigurationViewModel _parent;
        private MqttValueType _valueType;
        private string _identifier;
        private string _topic;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Display captions for the five value types offered in the editor; Int64 is shown as
        /// "Int". Each instance builds its own dictionary.
        /// </summary>
        private readonly Dictionary<MqttValueType, string> _valueTypeCaptions = new Dictionary<MqttValueType, string>
        {
            {MqttValueType.Bool, "Boolean"},
            {MqttValueType.Double, "Double"},
            {MqttValueType.String, "String"},
            {MqttValueType.Int64, "Int"},
            {MqttValueType.DateTime, "DateTime"}
        };
        
        public MqttReceiveBlockItemViewModel(MqttReceiveBlockConfigurationViewModel parent, string identifier, MqttValueType valueType, string topic)
        {
            _parent = parent;
            _identifier = identifier;
            _valueType = valueType;
            _topic = topic;
        }

        public Dictionary<MqttValueType, string> ValueTypeCaptions => _valueTypeCaptions;

        public MqttValueType ValueType
        {
            get => _valueType;
            set
            {
                if (_valueType == value)
                    return;
                _valueType = value;
                OnPropertyChanged(nameof(ValueType));
            }
        }
        public string Topic
        {
            get => _topic;
            set
            {
                if (_topic == value)
                    return;
                _topic = value;
                OnPropertyChanged(nameof(Topic));
            }
        }

        /// <summary>
        /// A rejected value is not stored but still raises PropertyChanged, so a bound view reads
        /// the old identifier back and the edit appears reverted.
        /// </summary>
        [NotNull]
        public string Identifier
        {
            get => _identifier;
            set
            {
                if (_identifier == value)
                    return;

                if (!IsIdentifierValid(value))
                {
                    OnPropertyChanged(nameof(Identifier));
                    return;
                }

                _identifier = value;
                OnPropertyChanged(nameof(Identifier));
            }
        }
        /// <summary>
        /// Returns true when the name is not null or whitespace and no other item in the parent
        /// uses it. The item's own current name passes. With items Temp and Hum, renaming Hum to
        /// Temp fails, and so does renaming it to a blank string.
        /// </summary>
        public bool IsIdentifierValid(string identifier)
        {
            var item = _parent.GetMqttItemByIdentifier(identifier);
            return (item == null || item == this) && !string.IsNullOrWhiteSpace(identifier);
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
