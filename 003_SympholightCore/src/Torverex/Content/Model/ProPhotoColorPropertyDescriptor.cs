namespace Torverex.Content.Model
{
    /// <summary>
    /// Describes a property holding a ProPhoto colour.
    /// </summary>
    public class ProPhotoColorPropertyDescriptor : ContentObjectPropertyDescriptor<Torverex.Scripting.Compatibility.ProPhotoColor, Torverex.Scripting.Compatibility.ProPhotoColor>
    {
        public ProPhotoColorPropertyDescriptor(string identifier, string displayName, ContentObjectPropertyAccess access, Torverex.Scripting.Compatibility.ProPhotoColor initialValue, string description, string category = null)
            : base(identifier, displayName, access, ProPhotoColorProperty.Type, initialValue, description, category)
        {
        }
    }
}
