namespace Torverex.Content.Model
{
    /// <summary>
    /// Describes a property holding a truth value.
    /// </summary>
    public class BoolPropertyDescriptor : ContentObjectPropertyDescriptor<bool, bool>
    {
        public BoolPropertyDescriptor(string identifier, string displayName, ContentObjectPropertyAccess access, bool initialValue, string description, string category = null)
            : base(identifier, displayName, access, BoolProperty.Type, initialValue, description, category)
        {
        }
    }
}
