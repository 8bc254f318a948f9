namespace Torverex.Content.Model
{
    /// <summary>
    /// A property whose value is the same at design time and at runtime, of a value type that
    /// reads and writes itself as text (its ValueTypePropertyType).
    /// </summary>
    public class ValueTypePropertyDescriptor<T> : ContentObjectPropertyDescriptor<T, T>
    {
        public ValueTypePropertyDescriptor(string identifier, string displayName, ValueTypePropertyType<T> type, T initialValue,
            ContentObjectPropertyAccess access, string description = null, string category = null)
            : base(identifier, displayName, access, type, initialValue, description, category)
        {
        }

        /// <summary>
        /// The name is both the identifier and the display name.
        /// </summary>
        public ValueTypePropertyDescriptor(string name, ValueTypePropertyType<T> type, T initialValue,
            ContentObjectPropertyAccess access, string description = null, string category = null)
            : this(name, name, type, initialValue, access, description, category)
        {
        }
    }
}
