namespace Torverex.Content.Model
{
    /// <summary>
    /// The current value of one property of a runtime content object. Setting a new value tells
    /// the owner, which reacts and tells the runtime content's listeners.
    /// </summary>
    public abstract class RuntimeProperty
    {
        protected RuntimeProperty(RuntimeContentObject owner, ContentObjectPropertyDescriptor description)
        {
            OwnerObject = owner;
            Description = description;
        }

        public RuntimeContentObject OwnerObject { get; }

        public ContentObjectPropertyDescriptor Description { get; }

        public object Value
        {
            get { return ValueObject; }
            set { ValueObject = value; }
        }

        protected abstract object ValueObject { get; set; }

        public RuntimeProperty<T> Cast<T>()
        {
            return (RuntimeProperty<T>)this;
        }

        /// <summary>
        /// The value as the type the caller knows it to have.
        /// </summary>
        public T GetValue<T>()
        {
            return (T)Value;
        }

        /// <summary>
        /// The value as text for clients outside the engine (the UPnP value service), in the
        /// invariant culture; null for no value.
        /// </summary>
        public string GetTextValue()
        {
            object value = Value;
            return value == null ? null : System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Takes a value given as text, in the invariant culture; null text sets the runtime value
        /// type's default. False, with the value unchanged, when the text does not convert.
        /// </summary>
        public bool TryParse(string text)
        {
            System.Type type = Description.Type.RuntimeValueType;
            object value;
            try
            {
                if (text == null)
                {
                    value = type.IsValueType ? System.Activator.CreateInstance(type) : null;
                }
                else if (type.IsEnum)
                {
                    value = System.Enum.Parse(type, text, true);
                }
                else
                {
                    value = System.ComponentModel.TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
                }
            }
            catch (System.Exception ex) when (ex is System.FormatException || ex is System.ArgumentException || ex is System.NotSupportedException || ex is System.OverflowException)
            {
                return false;
            }
            Value = value;
            return true;
        }

        /// <summary>
        /// Takes the runtime value of a design-time value, telling the owner unless
        /// <paramref name="notify"/> is false (while the object is initialized).
        /// </summary>
        internal abstract void AssignDesignTimeValue(object designTimeValue, bool notify);

        public override string ToString()
        {
            return Description.Identifier + "=" + Value;
        }
    }
}
