using System.Collections.Generic;

namespace Torverex.Content.Model
{
    /// <summary>
    /// A property type with a design-time value of <typeparamref name="TDesignTimeValueType"/> and
    /// a runtime value of <typeparamref name="TRuntimeValueType"/>.
    /// </summary>
    public abstract class ContentObjectPropertyType<TDesignTimeValueType, TRuntimeValueType> : ContentObjectPropertyType, IDesignTimeValueType<TDesignTimeValueType>
    {
        protected ContentObjectPropertyType(string name)
            : base(name, typeof(TDesignTimeValueType), typeof(TRuntimeValueType))
        {
        }

        public abstract TRuntimeValueType ToRuntimeValue(TDesignTimeValueType value, RuntimeContent content);

        /// <summary>
        /// Writes the value into a stored property; false if it can't be stored.
        /// </summary>
        public abstract bool SaveValue(TDesignTimeValueType value, IPersistentContentObjectProperty target);

        /// <summary>
        /// Reads a stored value. A value that refers to other objects can only be read once all
        /// objects exist: then <paramref name="pending"/> is true and <see cref="ResolveValue"/>
        /// reads it later.
        /// </summary>
        public abstract bool LoadValue(IPersistentContentObjectProperty source, out TDesignTimeValueType value, out bool pending);

        /// <summary>
        /// Reads a stored value that was left pending by <see cref="LoadValue"/>.
        /// </summary>
        public virtual bool ResolveValue(IPersistentContentObjectProperty source, DesignTimeContent content, out TDesignTimeValueType value)
        {
            bool pending;
            return LoadValue(source, out value, out pending);
        }

        public virtual bool AreEqual(TDesignTimeValueType left, TDesignTimeValueType right)
        {
            return EqualityComparer<TDesignTimeValueType>.Default.Equals(left, right);
        }

        /// <summary>
        /// Called when a design-time property takes a new value, so that values referring to
        /// objects can count their references.
        /// </summary>
        internal virtual void OnValueReplaced(TDesignTimeValueType oldValue, TDesignTimeValueType newValue)
        {
        }

        internal override DesignTimeProperty CreateDesignTimeInstance(DesignTimeContentObject owner, ContentObjectPropertyDescriptor description)
        {
            return new DesignTimeProperty<TDesignTimeValueType>(owner, description);
        }

        internal override RuntimeProperty CreateRuntimeInstance(RuntimeContentObject owner, ContentObjectPropertyDescriptor description)
        {
            return new RuntimeProperty<TRuntimeValueType>(owner, description);
        }

        void IDesignTimeValueType<TDesignTimeValueType>.OnValueReplaced(TDesignTimeValueType oldValue, TDesignTimeValueType newValue)
        {
            OnValueReplaced(oldValue, newValue);
        }

        internal override object ToRuntimeValueObject(object designTimeValue, RuntimeContent content)
        {
            return ToRuntimeValue((TDesignTimeValueType)designTimeValue, content);
        }
    }
}
