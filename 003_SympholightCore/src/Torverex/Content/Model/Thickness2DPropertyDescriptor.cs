namespace Torverex.Content.Model
{
    /// <summary>
    /// Describes a property holding the border widths of a rectangle.
    /// </summary>
    public class Thickness2DPropertyDescriptor : ContentObjectPropertyDescriptor<Torverex.Scripting.Compatibility.Thickness2D, Torverex.Scripting.Compatibility.Thickness2D>
    {
        public Thickness2DPropertyDescriptor(string identifier, string displayName, ContentObjectPropertyAccess access, Torverex.Scripting.Compatibility.Thickness2D initialValue, string description, string category = null)
            : base(identifier, displayName, access, Thickness2DProperty.Type, initialValue, description, category)
        {
        }
    }
}
