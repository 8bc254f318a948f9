using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Torverex.Devices.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;

namespace Torverex.Devices.Configuration
{
    /// <summary>
    /// An attribute with a value of type <typeparamref name="T"/>; it starts at the descriptor's
    /// default, and each change of the value is reported to the model, before and after. Text is read and written
    /// in the invariant culture.
    /// </summary>
    public sealed class AttributeAccessor<T> : AttributeAccessorBase, Contracts.Internal.Configuration.Accessors.IAttributeAccessor<T>
    {
        private readonly Action<AttributeAccessorBase> changed;
        private T value;

        internal AttributeAccessor(AttributeDescriptor<T> descriptor, IAttributedElement owner, Action<AttributeAccessorBase> changed)
            : base(descriptor, owner)
        {
            this.changed = changed;
            value = descriptor.Default;
        }

        public T Value
        {
            get { return value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value))
                    return;

                (Model as SystemModel)?.OnAttributeChanging(this);
                this.value = value;
                changed?.Invoke(this);
            }
        }

        /// <summary>
        /// Sets the value the attribute starts with, unreported.
        /// </summary>
        internal void Initialize(T initialValue)
        {
            value = initialValue;
        }

        public override object ObjectValue => value;

        public override void SetValue(object newValue) => Value = (T) newValue;

        public override void SetValueForceUpdate(object newValue)
        {
            (Model as SystemModel)?.OnAttributeChanging(this);
            value = (T) newValue;
            changed?.Invoke(this);
        }

        public override string TextValue => value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);

        public override bool TryParse(string textValue)
        {
            try
            {
                object parsed;
                if (typeof(T) == typeof(string) || typeof(T) == typeof(object))
                    parsed = textValue;
                else if (typeof(T).IsEnum)
                    parsed = Enum.Parse(typeof(T), textValue, true);
                else
                    parsed = TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(textValue);

                Value = (T) parsed;
                return true;
            }
            catch (Exception)
            {
                // The type converters report text they cannot read with a bare Exception.
                return false;
            }
        }
    }
}
