using System.Collections.Generic;

namespace Torverex.Content.Model
{
    /// <summary>
    /// A runtime property with a value of <typeparamref name="T"/>.
    /// </summary>
    public class RuntimeProperty<T> : RuntimeProperty
    {
        private T _value;

        public RuntimeProperty(RuntimeContentObject owner, ContentObjectPropertyDescriptor description)
            : base(owner, description)
        {
            var initialValue = description.GetInitialValue();
            if (initialValue is T)
            {
                _value = (T)initialValue;
            }
        }

        public new T Value
        {
            get { return _value; }
            set { SetValue(value, true); }
        }

        protected override object ValueObject
        {
            get { return Value; }
            set { Value = (T)value; }
        }

        internal override void AssignDesignTimeValue(object designTimeValue, bool notify)
        {
            SetValue((T)Description.Type.ToRuntimeValueObject(designTimeValue, OwnerObject.Owner), notify);
        }

        private void SetValue(T value, bool notify)
        {
            if (EqualityComparer<T>.Default.Equals(_value, value))
            {
                return;
            }
            _value = value;
            if (notify)
            {
                OwnerObject.NotifyPropertyChanged(this);
            }
        }
    }
}
