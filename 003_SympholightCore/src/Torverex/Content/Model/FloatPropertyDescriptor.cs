namespace Torverex.Content.Model
{
    /// <summary>
    /// Describes a property holding a single precision number.
    /// </summary>
    public class FloatPropertyDescriptor : ContentObjectPropertyDescriptor<float, float>
    {
        public FloatPropertyDescriptor(string identifier, string displayName, ContentObjectPropertyAccess access, float initialValue, string description, string category = null)
            : base(identifier, displayName, access, FloatProperty.Type, initialValue, description, category)
        {
        }
    }
}
