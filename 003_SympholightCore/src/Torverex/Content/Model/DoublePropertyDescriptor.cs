namespace Torverex.Content.Model
{
    /// <summary>
    /// Describes a property holding a double precision number.
    /// </summary>
    public class DoublePropertyDescriptor : ContentObjectPropertyDescriptor<double, double>
    {
        public DoublePropertyDescriptor(string identifier, string displayName, ContentObjectPropertyAccess access, double initialValue, string description, string category = null)
            : base(identifier, displayName, access, DoubleProperty.Type, initialValue, description, category)
        {
        }
    }
}
