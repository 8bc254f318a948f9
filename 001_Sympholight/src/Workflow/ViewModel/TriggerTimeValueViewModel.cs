using System;
using Torverex.Base.Data;

namespace Sympholight.Workflow.ViewModel
{
    /// <summary>
    /// One trigger of the multi-delay dialog: its name, hold time, start state and the value it
    /// passes on. The entries form a chain through Predecessor and Successor in list order;
    /// PortIndex is the block's trigger index, 0 for an entry the block does not have yet (the
    /// configure command gives it a free index).
    /// </summary>
    public class TriggerTimeValueViewModel : AbstractModelBase
    {
        private readonly UniqueNameComponent _nameComponent;
        private string _name;
        private TimeSpan _duration;
        private bool _trigger;
        private string _value;
        private Type _valueType;
        private bool _valueIsEditable;
        private bool _relativeTriggerTimeIsEditable;

        public TriggerTimeValueViewModel(string name, TimeSpan duration, bool trigger, TriggerTimeValueViewModel predecessor,
            TriggerTimeValueViewModel successor, UniqueNameComponent nameComponent, int portIndex)
        {
            _name = name;
            _duration = duration;
            _trigger = trigger;
            Predecessor = predecessor;
            Successor = successor;
            _nameComponent = nameComponent;
            PortIndex = portIndex;
        }

        /// <summary>
        /// A new name gives the old one back to the name component and is made unique there
        /// ("Trigger" becomes "Trigger 2" when "Trigger" is taken).
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (value == _name || string.IsNullOrEmpty(value))
                    return;

                _name = _nameComponent != null ? _nameComponent.ChangeName(_name, value) : value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public TimeSpan Duration
        {
            get { return _duration; }
            set
            {
                if (value != _duration)
                {
                    _duration = value;
                    OnPropertyChanged(nameof(Duration));
                }
            }
        }

        /// <summary>
        /// Whether the trigger starts enabled.
        /// </summary>
        public bool Trigger
        {
            get { return _trigger; }
            set
            {
                if (value != _trigger)
                {
                    _trigger = value;
                    OnPropertyChanged(nameof(Trigger));
                }
            }
        }

        /// <summary>
        /// The value as text; ValueType keeps the type it is converted back to.
        /// </summary>
        public string Value
        {
            get { return _value; }
            set
            {
                if (value != _value)
                {
                    _value = value;
                    OnPropertyChanged(nameof(Value));
                }
            }
        }

        public Type ValueType
        {
            get { return _valueType; }
            set
            {
                _valueType = value;
                OnPropertyChanged(nameof(ValueType));
            }
        }

        public bool ValueIsEditable
        {
            get { return _valueIsEditable; }
            set
            {
                _valueIsEditable = value;
                OnPropertyChanged(nameof(ValueIsEditable));
            }
        }

        public bool RelativeTriggerTimeIsEditable
        {
            get { return _relativeTriggerTimeIsEditable; }
            set
            {
                _relativeTriggerTimeIsEditable = value;
                OnPropertyChanged(nameof(RelativeTriggerTimeIsEditable));
            }
        }

        public int PortIndex { get; set; }

        public TriggerTimeValueViewModel Predecessor { get; set; }

        public TriggerTimeValueViewModel Successor { get; set; }
    }
}
