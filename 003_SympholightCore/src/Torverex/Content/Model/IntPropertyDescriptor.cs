namespace Torverex.Content.Model
{
    /// <summary>
    /// Describes a property holding a whole number.
    /// </summary>
    public class IntPropertyDescriptor : ContentObjectPropertyDescriptor<int, int>
    {
        public IntPropertyDescriptor(string identifier, string displayName, ContentObjectPropertyAccess access, int initialValue, string description, string category = null)
            : base(identifier, displayName, access, IntProperty.Type, initialValue, description, category)
        {
        }
    }
}
