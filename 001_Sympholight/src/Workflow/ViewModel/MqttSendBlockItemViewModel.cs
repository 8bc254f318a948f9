/*
 * Holds one editable MQTT send entry in the sender block's configuration list: an identifier, a
 * value type, a topic and a retain flag. Only the identifier is validated. Its setter consults the
 * owning configuration view model so that names stay unique and non-blank. Every other setter
 * stores the value and raises PropertyChanged. Changes reach the block only when the parent's
 * UpdateBlock copies these values into models.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Torverex.Dali.Annotations;

namespace Sympholight.Workflow.ViewModel
{
    public class MqttSendBlockItemViewModel : INotifyPropertyChanged
    {
        private readonly MqttSendBlockConfigurationViewModel _parent;
        private MqttValueType _valueType;
        private string _identifier;
        private string _topic;
        private bool _isRetain;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Captions shown for the five selectable value types, with Int64 labelled "Int". The
        /// dictionary is created per instance.
        /// </summary>
        private readonly Dictionary<MqttValueType, string> _valueTypeCaptions = new Dictionary<MqttValueType, string>
        {
            {MqttValueType.Bool, "Boolean"},
            {MqttValueType.Double, "Double"},
            {MqttValueType.String, "String"},
            {MqttValueType.Int64, "Int"},
            {MqttValueType.DateTime, "DateTime"}
        };
        
        public MqttSendBlockItemViewModel(MqttSendBlockConfigurationViewModel parent, string identifier, MqttValueType valueType, string topic, bool isRetain)
        {
            _parent = parent;
            _identifier = identifier;
            _valueType = valueType;
            _topic = topic;
            _isRetain = isRetain;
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
        /// An invalid name is discarded, but the setter still raises PropertyChanged so that a
        /// bound editor reloads the old identifier instead of keeping the rejected text.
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
        /// The retain flag is only stored and announced here. It reaches the block's model when the
        /// parent's UpdateBlock runs.
        /// </summary>
        public bool IsRetain
        {
            get => _isRetain;
            set
            {
                if (_isRetain == value)
                    return;
                _isRetain = value;
                OnPropertyChanged(nameof(IsRetain));
            }
        }
        /// <summary>
        /// A name is valid when it is not null, empty or whitespace and is either unused or used
        /// only by this item. If items Door and Light exist, renaming Light to Door fails, and so
        /// does renaming it to a single space.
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
