namespace Torverex.Content.Model
{
    /// <summary>
    /// Describes a property holding a text.
    /// </summary>
    public class StringPropertyDescriptor : ContentObjectPropertyDescriptor<string, string>
    {
        public StringPropertyDescriptor(string identifier, string displayName, ContentObjectPropertyAccess access, string initialValue, string description, string category = null)
            : base(identifier, displayName, access, StringProperty.Type, initialValue, description, category)
        {
        }
    }
}
