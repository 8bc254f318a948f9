namespace Torverex.Content.Model
{
    /// <summary>
    /// Describes a property holding a 2D size.
    /// </summary>
    public class Size2DPropertyDescriptor : ContentObjectPropertyDescriptor<Torverex.Scripting.Compatibility.Size2D, Torverex.Scripting.Compatibility.Size2D>
    {
        public Size2DPropertyDescriptor(string identifier, string displayName, ContentObjectPropertyAccess access, Torverex.Scripting.Compatibility.Size2D initialValue, string description, string category = null)
            : base(identifier, displayName, access, Size2DProperty.Type, initialValue, description, category)
        {
        }
    }
}
