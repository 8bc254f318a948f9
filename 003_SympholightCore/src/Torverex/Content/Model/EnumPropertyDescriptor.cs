namespace Torverex.Content.Model
{
    /// <summary>
    /// Describes a property holding a member of the enumeration <typeparamref name="T"/>.
    /// </summary>
    public class EnumPropertyDescriptor<T> : ContentObjectPropertyDescriptor<T, T>
    {
        public EnumPropertyDescriptor(string identifier, string displayName, ContentObjectPropertyAccess access, EnumPropertyType<T> type, T initialValue, string description, string category = null)
            : base(identifier, displayName, access, type, initialValue, description, category)
        {
        }
    }
}
