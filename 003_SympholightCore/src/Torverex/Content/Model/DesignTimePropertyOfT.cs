using System.Collections.Generic;

namespace Torverex.Content.Model
{
    /// <summary>
    /// A design-time property with a value of <typeparamref name="T"/>. Setting a different value
    /// raises the content's PropertyChanging and PropertyChanged and marks the content dirty.
    /// </summary>
    public class DesignTimeProperty<T> : DesignTimeProperty
    {
        private T _value;
        private IPersistentContentObjectProperty _pendingValue;

        public DesignTimeProperty(DesignTimeContentObject owner, ContentObjectPropertyDescriptor description)
            : base(owner, description)
        {
            _value = (T)description.GetInitialValue();
            Type.OnValueReplaced(default(T), _value);
        }

        private IDesignTimeValueType<T> Type
        {
            get { return (IDesignTimeValueType<T>)Description.Type; }
        }

        public new T Value
        {
            get { return _value; }
            set
            {
                if (Type.AreEqual(_value, value))
                {
                    return;
                }

                var content = OwnerObject.Owner;
                if (content != null)
                {
                    content.OnPropertyChanging(this);
                }

                var oldValue = _value;
                _value = value;
                Type.OnValueReplaced(oldValue, value);

                if (content != null)
                {
                    content.OnPropertyChanged(this);
                }
            }
        }

        protected override object ValueObject
        {
            get { return Value; }
            set { Value = (T)value; }
        }

        public override bool LoadPersistentValue(IPersistentContentObjectProperty persistentProperty, out bool pending)
        {
            T value;
            if (!Type.LoadValue(persistentProperty, out value, out pending))
            {
                return false;
            }

            if (pending)
            {
                _pendingValue = persistentProperty;
            }
            else
            {
                Value = value;
            }
            return true;
        }

        public override bool SavePersistentValue(IPersistentContentObjectProperty persistentProperty)
        {
            return Type.SaveValue(_value, persistentProperty);
        }

        public override bool ResolveValueString()
        {
            if (_pendingValue == null)
            {
                return true;
            }

            var pendingValue = _pendingValue;
            _pendingValue = null;

            T value;
            if (!Type.ResolveValue(pendingValue, OwnerObject.Owner, out value))
            {
                return false;
            }
            Value = value;
            return true;
        }
    }
}
